/*
 * Loads configuration and language files from the folders given by ApplicationFolders, using XML
 * serialization for both reading and writing. A missing configuration file is replaced by a
 * prepared default that is saved to disk, while a corrupted one yields null and an error message.
 * Language data falls back from the requested file to the default one and then to a fresh
 * instance. Failures are logged and collected in a static queue that ConfigurationExceptions
 * exposes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using BrataNo.Core.Logger;
using BrataNo.Core.Configuration.Application;
using BrataNo.Core.Configuration.Folders;
using BrataNo.Core.Configuration.Language;

namespace BrataNo.Core.Configuration.Factory
{
    public class ConfigurationFactory
    {
        /// <summary>
        /// Shared by all calls; only CreateConfiguration clears it, so exceptions from later
        /// CreateLanguageData calls pile up until the next configuration load.
        /// </summary>
        private static Queue<Exception> m_exceptionQueue = new Queue<Exception>();

        /// <summary>
        /// Returns the prepared configuration, a new default one, or null when the file exists but
        /// cannot be read; errorMessage is set in the last two cases and left as passed in
        /// otherwise.
        /// </summary>
        private static T LoadConfigFile<T>(string path, ILogger logger, ref string errorMessage) where T : Configurable, new()
        {
            T configuration = default(T);
            if (File.Exists(path))
            {
                try
                {
                    configuration = Deserialize(path, typeof(T)) as T;
                    configuration.Prepare(logger);
                }
                catch (Exception e)
                {
                    // The corrupt file stays on disk untouched; the caller gets null along with
                    // this message.
                    errorMessage = "BrataNo configuration file " + Path.GetFileName(path) + " is corrupted.";
                    logger.LogException(typeof(ConfigurationFactory), errorMessage, e);
                    m_exceptionQueue.Enqueue(e);
                    return default(T);
                }
            }
            else
            {
                errorMessage = "BrataNo configuration file " + Path.GetFileName(path) + " is missing. The application will create a default configuration file.";
                logger.LogError(typeof(ConfigurationFactory), errorMessage);

                // The folder is created before writing so that a first run, when no configuration
                // folder exists yet, can save the default file.
                configuration = new T();
                configuration.Prepare(logger);

                CreateFolder(ApplicationFolders.ConfigurationFolderPath, logger);
                Serialize(path, configuration);
            }

            return configuration;
        }

        public static ConfigurationBuilder CreateConfiguration(ILogger logger, out string errorMessage)
        {
            errorMessage = null;

            m_exceptionQueue.Clear();

            return LoadConfigFile<ConfigurationBuilder>(ApplicationFolders.ConfigurationFilePath, logger, ref errorMessage);
        }

        public static LanguageData CreateLanguageData(string language, ILogger logger)
        {
            LanguageData languageData = null;

            string localizationFilePath = null;
            string localizationFilePathDefaultFormat = null;
            string localizationFileName = null;
            bool isLanguageFileFound = false;
            bool isLanguageFileUnreadable = false;

            localizationFileName = LanguageConfiguration.DEFAULT_LANGUAGE + LanguageConfiguration.DEFAULT_LANGUAGE_FILE_EXTENSION;
            localizationFilePathDefaultFormat = Path.Combine(ApplicationFolders.LanguageFolderPath, localizationFileName);

            // Example: language "German" gives German.xml in the language folder; if that file is
            // absent, English.xml is read instead, but the result is later saved as German.xml.
            if (language != null && !language.Equals(String.Empty))
            {
                localizationFileName = language + LanguageConfiguration.DEFAULT_LANGUAGE_FILE_EXTENSION;
                localizationFilePath = Path.Combine(ApplicationFolders.LanguageFolderPath, localizationFileName);
                isLanguageFileFound = File.Exists(localizationFilePath);
            }

            // When the folder does not exist, no read is attempted and a fresh LanguageData is
            // used and written below.
            if (Directory.Exists(ApplicationFolders.LanguageFolderPath))
            {
                try
                {
                    languageData = Deserialize(isLanguageFileFound ? localizationFilePath : localizationFilePathDefaultFormat, typeof(LanguageData)) as LanguageData;
                }
                catch (Exception e)
                {
                    logger.LogException(typeof(ConfigurationFactory), "Unable to load language file.", e);
                    m_exceptionQueue.Enqueue(e);
                    // FileNotFoundException, raised when the chosen file is absent, still lets the
                    // file be written below.
                    isLanguageFileUnreadable = !(e is FileNotFoundException);
                }
            }

            if (languageData == null)
            {
                languageData = new LanguageData();
            }

            languageData.Prepare(logger);

            CreateFolder(ApplicationFolders.LanguageFolderPath, logger);
            // A missing file is written and a read file rewritten, so texts missing from it are
            // filled in on disk with the defaults; a file that exists but cannot be read is kept.
            if (!isLanguageFileUnreadable)
            {
                Serialize(localizationFilePath ?? localizationFilePathDefaultFormat, languageData);
            }

            return languageData;
        }

        private static void Serialize(string path, Configurable configuration)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(configuration.GetType());
            using (TextWriter fileWriter = new StreamWriter(path))
            {
                xmlSerializer.Serialize(fileWriter, configuration);
                fileWriter.Close();
            }
        }

        private static Configurable Deserialize(string path, Type configurationType)
        {
            Configurable configuration = null;

            XmlSerializer xmlSerializer = new XmlSerializer(configurationType);
            // FileMode.Open throws FileNotFoundException for a missing file, which
            // CreateLanguageData relies on; FileShare.Read lets other readers open the file at the
            // same time.
            using (Stream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                configuration = xmlSerializer.Deserialize(fileStream) as Configurable;
            }

            return configuration;
        }

        /// <summary>
        /// A failure to create the folder is logged and queued but not rethrown, so the caller
        /// carries on.
        /// </summary>
        private static void CreateFolder(string folderPath, ILogger logger)
        {
            if(!Directory.Exists(folderPath))
            {
                try
                {
                    Directory.CreateDirectory(folderPath);
                }
                catch(Exception e)
                {
                    logger.LogException(typeof(ConfigurationFactory), "Unable to create configuration folder", e);
                    m_exceptionQueue.Enqueue(e);
                }
            }
        }

        /// <summary>
        /// Returns the static queue itself rather than a copy, so callers see and can change the
        /// same instance.
        /// </summary>
        public static Queue<Exception> ConfigurationExceptions()
        {
            return m_exceptionQueue;
        }
    }
}
