/*
 * Reads a registry value as a string, trying HKEY_LOCAL_MACHINE first and HKEY_CURRENT_USER only
 * when the machine lookup yields null. A missing key, a missing value or any exception results in
 * null.
 */
using System;
using Microsoft.Win32;

namespace JallaTiaUpdaterService.RegistryAccess
{
    public class RegistryReader
    {
        /// <summary>
        /// Hive names such as HKEY_LOCAL_MACHINE, used only as tokens to pick the root hive in
        /// ReadFromRegistryRoot.
        /// </summary>
        static string HklmRootName = Registry.LocalMachine.Name;
        static string HkcuRootName = Registry.CurrentUser.Name;

        public static string ReadFromRegistry(string key, string value)
        {
            string result = ReadFromRegistryRoot(HklmRootName, key, value);
            if (result == null)
            {
                result = ReadFromRegistryRoot(HkcuRootName, key, value);
            }
            return result;
        }

        static string ReadFromRegistryRoot(string root,string key, string value)
        {
            object keyValue = null;
            try
            {
                RegistryKey globalKey = Registry.CurrentUser;
                if(root.Equals(HklmRootName))
                    globalKey = Registry.LocalMachine;
                RegistryKey localKey = globalKey;
                // A null or empty key, or one equal to the hive's name, reads directly from the
                // hive root. Otherwise the subkey is opened read-only, and if it is missing
                // localKey becomes null and the result is null.
                if (key!=null && key.Length>0 &&  !key.Equals(globalKey.Name))
                {
                    localKey = localKey.OpenSubKey(key);
                }
                if(localKey != null)
                {
                    keyValue = localKey.GetValue(value);
                    localKey.Dispose();
                }
            }
            catch (Exception) 
            {
                return null;
            }
            if(keyValue == null)
            {
                return null;
            }
            return keyValue.ToString();
        }
    }
}
