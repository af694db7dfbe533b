/*
 * Reads and writes values under HKLM\SOFTWARE\Elmerix and related machine keys. HKLM is opened in
 * the 64-bit view on 64-bit Windows, so a 32-bit process doesn't land in the WOW6432Node copy.
 * Every method logs its action to the Event Log and catches all exceptions. Failure is reported as
 * false or null, except in UpdateVersion, which reports nothing. The save methods never create a
 * missing key.
 */
using System;
using System.Diagnostics;
using Microsoft.Win32;
using JallaTiaUpdaterService.Common;
using JallaTiaUpdaterService.RegistryAccess;

namespace JallaTiaUpdaterService.Manager
{
    public class RegistryManager
    {
        /// <summary>
        /// Writes version to two places: the Version value of SOFTWARE\Elmerix, skipped when that
        /// key is absent, and the DisplayVersion of every Uninstall entry whose Contact, Publisher
        /// and DisplayName all match. An exception stops the remaining work and is only logged.
        /// </summary>
        public void UpdateVersion(string version)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Updating JallaTia version registry values to version : " + version, EventLogEntryType.Information);

                // On 64-bit operating system, 32-bit processes see a different registry view.
                // Therefore, if the current process is 32-bit, need to specify 64-bit view explicitly.
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                // Opened writable. Lacking write permission throws, and the exception lands in the
                // catch.
                RegistryKey elmerixKey = localKey.OpenSubKey(@"SOFTWARE\Elmerix", true);
                if (elmerixKey != null)
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "Updating JallaTia version : " + version, EventLogEntryType.Information);
                    elmerixKey.SetValue("Version", version, RegistryValueKind.String);
                    elmerixKey.Close();
                }

                // Need to get ProductCode as there is no Display Name value in the Jukebox Player
                using (RegistryKey uninstall = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                {
                    if (uninstall != null)
                    {
                        EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                            "Opened uninstall key.", EventLogEntryType.Information);
                        // Each product subkey is opened writable, so a single entry this process
                        // may not write to aborts the whole scan through the catch.
                        foreach (string productCodeKeyName in uninstall.GetSubKeyNames())
                        {
                            // Loop to find the installed version of Jukebox's DisplayName
                            using (RegistryKey productKey = uninstall.OpenSubKey(productCodeKeyName, true))
                            {
                                if (productKey != null)
                                {
                                    // Make sure to update the correct registry keys
                                    var contact = productKey.GetValue("Contact", string.Empty) as string;
                                    var publisher = productKey.GetValue("Publisher", string.Empty) as string;
                                    var displayName = productKey.GetValue("DisplayName", string.Empty) as string;


                                    // Exact, case-sensitive comparison of all three values. The
                                    // loop doesn't stop at a hit, so every matching entry gets the
                                    // new DisplayVersion.
                                    if ("Elmerix".Equals(contact) && "Elmerix".Equals(publisher) && "JallaTia".Equals(displayName))
                                    {
                                        EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                                        "Updating JallaTia uninstall version  : " + version, EventLogEntryType.Information);
                                        productKey.SetValue("DisplayVersion", version, RegistryValueKind.String);
                                    }
                                }
                                else
                                {
                                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                                        "Failed to open product key: " + productCodeKeyName, EventLogEntryType.Information);
                                }
                            }
                        }
                    }
                    else
                    {
                        EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                            "Failed to open uninstall key. Failed to update uninstall version.", EventLogEntryType.Information);
                    }
                }
                
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught updating JallaTia version registry values. " + e, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Stores value as the InstitutionId string; SaveInRegistry decides the result.
        /// </summary>
        public bool SaveInstitutionId(string value)
        {
            return SaveInRegistry("InstitutionId", value);
        }

        public bool SaveBaseUrl(string value)
        {
            return SaveInRegistry("BaseUrl", value);
        }

        /// <summary>
        /// Returns true only when SOFTWARE\Elmerix exists and the write succeeds. A missing key
        /// gives false without creating the key. A null value makes SetValue throw, which is logged
        /// and also gives false.
        /// </summary>
        private bool SaveInRegistry(string property, string value)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Saving " + property + " in registry value to: " + value, EventLogEntryType.Information);

                // On 64-bit operating system, 32-bit processes see a different registry view.
                // Therefore, if the current process is 32-bit, need to specify 64-bit view explicitly.
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey elmerixKey = localKey.OpenSubKey(@"SOFTWARE\Elmerix", true);
                if (elmerixKey != null)
                {
                    elmerixKey.SetValue(property, value, RegistryValueKind.String);
                    elmerixKey.Close();
                }
                else
                {
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while saving " + property + " to registry. " + e, EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Writes S2WindowsID as a string under the machine CurrentVersion key. Unlike
        /// SaveInRegistry, it returns true even when that key couldn't be opened, so true doesn't
        /// prove a value was written.
        /// </summary>
        public bool SaveWindowsId(string value)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Saving WindowsId in registry value to: " + value, EventLogEntryType.Information);
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                RegistryKey currentVersionKey = localKey.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion", true);
                if (currentVersionKey != null)
                {
                    currentVersionKey.SetValue("S2WindowsID", value, RegistryValueKind.String);
                    currentVersionKey.Close();
                }
                return true;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while saving WindowsId to registry. " + e, EventLogEntryType.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns InstitutionId as text, or null when the key or value is missing or reading
        /// throws. The key is opened read-only, so no write permission is needed. A DWORD value of
        /// 5 would come back as "5" through ToString.
        /// </summary>
        public string ReadInstitutionId()
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Reading institution ID from registry.", EventLogEntryType.Information);
                var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                    Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
                object institutionId = null;
                RegistryKey elmerixKey = localKey.OpenSubKey(@"SOFTWARE\Elmerix");
                if (elmerixKey != null)
                {
                    institutionId = elmerixKey.GetValue("InstitutionId");
                    elmerixKey.Close();
                }
                if (institutionId == null)
                {
                    return null;
                }
                return institutionId.ToString();
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while reading InstitutioinID. " + e, EventLogEntryType.Error);
                return null;
            }
        }

    }
}
