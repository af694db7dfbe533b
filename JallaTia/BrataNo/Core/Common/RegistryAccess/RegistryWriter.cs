/*
 * Writes registry values and reports success as a bool, catching every exception instead of
 * passing it up. WriteToS2Registry only sets a string under an existing Elmerix root in
 * LocalMachine. WriteToRegistry creates the target key if needed under any root the caller
 * supplies, and writes a value of a chosen kind.
 */
using Microsoft.Win32;
using System;

namespace BrataNo.Core.Common.RegistryAccess
{
    public class RegistryWriter
    {
        /// <summary>
        /// Fails, returning false, if the Elmerix root key does not already exist, because
        /// OpenSubKey returns null and SetValue then throws. Needs write access to HKLM.
        /// </summary>
        public static bool WriteToS2Registry(string registryValue, string valueToWrite)
        {
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryConstants.ElmerixRegistryRoot, true))
                {
                    // Passing a string without a kind stores it as a REG_SZ value.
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
        /// The key path is relative to the supplied root. A value that does not fit the given kind
        /// makes SetValue throw, which comes back as false.
        /// </summary>
        public static bool WriteToRegistry(RegistryKey root, 
                                            string key, 
                                            string propertyName, 
                                            object value,
                                            RegistryValueKind type)
        {
            try
            {
                // CreateSubKey opens the key for writing if it exists, and creates any missing
                // path segments if it does not.
                using (RegistryKey readKey = root.CreateSubKey(key))
                {
                    readKey.SetValue(propertyName, value, type);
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
