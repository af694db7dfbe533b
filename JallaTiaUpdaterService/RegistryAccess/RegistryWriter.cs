/*
 * Writes registry values, reporting success as a bool and turning every exception into false.
 */
using System;
using Microsoft.Win32;

namespace JallaTiaUpdaterService.RegistryAccess
{
    public class RegistryWriter
    {
        /// <summary>
        /// Sets a string value under HKLM\Software\Elmerix in the process's default registry view.
        /// A missing key makes OpenSubKey return null and SetValue throw, which gives false.
        /// </summary>
        public static bool WriteToS2Registry(string registryValue, string valueToWrite)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryConstants.ElmerixHubRegistryRoot, true))
                {
                    key.SetValue(registryValue, valueToWrite);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
               
            }
        }

        /// <summary>
        /// Method to write the registry value.
        /// </summary>
        /// <param name="root">Should add Registry64 to prevent access to Wow6432 if it's 32-nit op system</param>
        public static bool WriteToRegistry(RegistryKey root,string key, string propertyName, object value, RegistryValueKind type)
        {
            try
            {
                // CreateSubKey opens the key writable and creates it, along with any missing
                // parents, so the write also works on a fresh machine. The registry view comes
                // from root.
                using (RegistryKey sKey = root.CreateSubKey(key))
                {
                    sKey.SetValue(propertyName, value, type);
                }
                return true;
            }
            catch (Exception)
            {
                return false;

            }
        }
    }
}
