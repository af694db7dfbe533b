/*
 * Root object that is written to and read from the configuration file, holding the application and
 * language sections. Prepare keeps the logger, creates whichever section is missing and then
 * prepares both in turn, so the whole tree has its defaults once the root is prepared.
 */
using System;
using BrataNo.Core.Configuration.Application;
using BrataNo.Core.Logger;
using System.Xml.Serialization;
using BrataNo.Core.Configuration.Language;


namespace BrataNo.Core.Configuration
{
    [Serializable]
    public class ConfigurationBuilder : Configurable
    {
        public ConfigurationBuilder()
        {

        }

        public ConfigurationBuilder(ApplicationConfiguration applicationConfiguration, LanguageConfiguration languageConfiguration)
        {
            ApplicationConfiguration = applicationConfiguration;
            LanguageConfiguration = languageConfiguration;
        }

        public ApplicationConfiguration ApplicationConfiguration
        {
            get;
            set;
        }
        public LanguageConfiguration LanguageConfiguration
        {
            get;
            set;
        }

        /// <summary>
        /// Because the field is private and marked NonSerialized, neither XmlSerializer nor binary
        /// serialization writes the logger into the file.
        /// </summary>
        [NonSerialized]
        private ILogger m_logger;

        public override void Prepare(ILogger logger)
        {
            m_logger = logger;

            if (ApplicationConfiguration == null)
            {
                ApplicationConfiguration = new ApplicationConfiguration();
            }

            if (LanguageConfiguration == null)
            {
                LanguageConfiguration = new LanguageConfiguration();
            }

            ApplicationConfiguration.Prepare(logger);
            LanguageConfiguration.Prepare(logger);
        }
    }
}
