/*
 * Looks up registry values and lists value or subkey names, returning null instead of throwing
 * when a key or value is missing. ReadFromRegistry picks the views to search, ReadFromView picks
 * the hives, and Read opens one key and reads one value. On a 64-bit OS the search order is:
 * 64-bit LocalMachine, 64-bit CurrentUser, 32-bit LocalMachine, then 32-bit CurrentUser. It stops
 * at the first value found.
 */
using Microsoft.Win32;
using System;

namespace BrataNo.Core.Common.RegistryAccess
{
    public class RegistryReader
    {
        /// <summary>
        /// Returns the value as text via ToString, so a DWORD of 5 comes back as "5". An empty
        /// string value counts as found and stops the fallback to later views or hives.
        /// </summary>
        public static string ReadFromRegistry(string key, string value)
        {
            string result = null;
            if (Environment.Is64BitOperatingSystem)
            {
                result = ReadFromView(RegistryView.Registry64, key, value);
                if (result == null)
                    return ReadFromView(RegistryView.Registry32, key, value);
                return result;
            }
            else
            {
                return ReadFromView(RegistryView.Default, key, value);
            }
        }

        /// <summary>
        /// Uses the process's default view of LocalMachine. A null result means the key is absent,
        /// while an existing key with no values gives an empty array.
        /// </summary>
        public static String[] GetAllProperties(string key)
        {
            using (RegistryKey reg = Registry.LocalMachine.OpenSubKey(key))
            {
                if (reg != null)
                {
                    return reg.GetValueNames();
                }
            }

            return null;
        }

        public static String[] GetAllCurrentUserSubkeys(string key)
        {
            using (RegistryKey reg = Registry.CurrentUser.OpenSubKey(key))
            {
                if (reg != null)
                {
                    return reg.GetSubKeyNames();
                }
            }

            return null;
        }

        /// <summary>
        /// LocalMachine wins over CurrentUser when both hold the property, so a machine-wide
        /// setting hides a per-user one.
        /// </summary>
        private static string ReadFromView(RegistryView view, string key, string property)
        {
            string result = null;
            result = Read(RegistryHive.LocalMachine, view, key, property);

            if (result != null)
            {
                return result;
            }

            result = Read(RegistryHive.CurrentUser, view, key, property);
            if (result != null)
            {
                return result;
            }

            return result;
        }

        /// <summary>
        /// Both the base key and the subkey are disposed before returning, including on the early
        /// return of a found value.
        /// </summary>
        private static string Read(RegistryHive root, RegistryView view, string key, string property)
        {
            using (RegistryKey regBase = RegistryKey.OpenBaseKey(root, view))
            {
                if (regBase != null)
                {
                    using (RegistryKey reg = regBase.OpenSubKey(key))
                    {
                        if (reg != null)
                        {
                            object value = reg.GetValue(property);
                            if (value != null)
                            {
                                return value.ToString();
                            }
                        }
                    }
                }
            }

            return null;
        }
    }
}
