/*
 * Keeps the chosen interface language and maps it to a culture code; a null or empty language
 * falls back to English both in the constructor and in Prepare.
 */
using System;
using System.Collections.Generic;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Configuration.Language
{
    public class LanguageConfiguration: Configurable
    {
        #region Constants
        /// <summary>
        /// ConfigurationFactory also uses this to name the fallback language file, giving
        /// English.xml.
        /// </summary>
        public const string DEFAULT_LANGUAGE = "English";
        public const string DEFAULT_LANGUAGE_FILE_EXTENSION = ".xml";

        private static Dictionary<string, string> m_languageCodes = new Dictionary<string, string>()
        {
            {"English", "en-US"},
            {"German", "de-DE"}
        };
        #endregion

        public LanguageConfiguration()
        {

        }

        public LanguageConfiguration(string language)
        {
            Language = String.IsNullOrEmpty(language) ? DEFAULT_LANGUAGE : language;
        }

        public string Language
        {
            get;
            set;
        }
        public string LanguageCode
        {
            get
            {
                // Only the two names in the table resolve; any other Language value throws
                // KeyNotFoundException.
                return m_languageCodes[Language];
            }
        }

        public override void Prepare(ILogger logger)
        {
            if(String.IsNullOrEmpty(Language))
            {
                Language = DEFAULT_LANGUAGE;
            }
        }
    }
}
