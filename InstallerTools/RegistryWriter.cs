/*
 * Stores the institution id passed to the installer as a registry value under a fixed HKLM key,
 * and deletes that value again on uninstall. Both paths open the key writable, in the view
 * matching the OS bitness, and ignore any failure, so a registry problem never stops install or
 * uninstall.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;

namespace InstallerTools
{
    [RunInstaller(true)]
    public class RegistryWriter : Installer
    {
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
            // When the parameter was not passed this is null; SetValue throws on it, and the catch
            // leaves the registry unchanged.
            var institutionValue = Context.Parameters["institutionId"];
            WriteToS2Registry(InstitutionId, institutionValue);

        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            DeleteFromRegistry(InstitutionId);

        }

        private void WriteToS2Registry(string registryValue, string valueToWrite)
        {
            try
            {
                var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                // OpenSubKey does not create the key; if it is missing the result is null and
                // nothing is written.
                using (var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView).OpenSubKey(ElmerixRegistry, true))
                {
                    registryKey?.SetValue(registryValue, valueToWrite);
                }
            }
            catch (Exception) { }
        }

        private void DeleteFromRegistry(string registryValue)
        {
            try
            {
                var registryView = Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32;
                using (var registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView).OpenSubKey(ElmerixRegistry, true))
                {
                    // DeleteValue throws when the value does not exist, which the catch absorbs,
                    // so uninstalling twice is harmless.
                    registryKey?.DeleteValue(registryValue);
                }
            }
            catch (Exception) { }
        }

        private static string InstitutionId = "InstitutionId";
        private static string ElmerixRegistry = @"Software\Elmerix";
    }
}
