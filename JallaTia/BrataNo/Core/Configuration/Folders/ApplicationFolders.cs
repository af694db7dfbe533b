using System;
using System.IO;
using Microsoft.Win32;
using BrataNo.Core.Configuration.Product;

namespace BrataNo.Core.Configuration.Folders
{
    public static class ApplicationFolders
    {
        private const string DEFAULT_CONFIGURATION_FOLDER_NAME = "Configuration";
        private const string DEFAULT_CONFIGURATION_NAME = "BrataNoConfig.xml";
        private const string DEFAULT_LANGUAGE_FOLDER_NAME = "Languages";
        private const string DEFAULT_TEMP_FOLDER_NAME = "Temp";

        /// <summary>
        /// Because SoftwareVersion is read here, a version that cannot be parsed makes the first
        /// use of this class fail with a TypeInitializationException.
        /// </summary>
        static ApplicationFolders()
        {
            string applicationDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            ConfigurationFolderPath = Path.Combine(applicationDataPath, ProductInformation.CompanyName, ProductInformation.ProductName, ProductInformation.SoftwareVersion, DEFAULT_CONFIGURATION_FOLDER_NAME);
            ConfigurationFileName = DEFAULT_CONFIGURATION_NAME;
            LanguageFolderPath = Path.Combine(ConfigurationFolderPath, DEFAULT_LANGUAGE_FOLDER_NAME);
            ApplicationTempFolder = Path.Combine(applicationDataPath, ProductInformation.CompanyName, ProductInformation.ProductName, ProductInformation.SoftwareVersion, DEFAULT_TEMP_FOLDER_NAME);
        }

        public static string ConfigurationFolderPath
        {
            get;
            private set;
        }
        public static string ConfigurationFileName
        {
            get;
            private set;
        }
        /// <summary>
        /// Combined on each read from the current folder and file name.
        /// </summary>
        public static string ConfigurationFilePath
        {
            get
            {
                return Path.Combine(ConfigurationFolderPath, ConfigurationFileName);
            }
        }
        public static string LanguageFolderPath
        {
            get;
            private set;
        }
        public static string ApplicationTempFolder
        {
            get;
            set;
        }
    }
}
