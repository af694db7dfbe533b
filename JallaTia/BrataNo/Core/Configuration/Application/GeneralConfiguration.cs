/*
 * Holds the log level and three location strings, and Prepare replaces each one that is still null
 * with its built-in default. The checks test only for null, so an empty string read from the file
 * is kept as is and not replaced.
 */
using BrataNo.Core.Logger;
using BrataNo.Core.CommonTypes.Logger;

namespace BrataNo.Core.Configuration.Application
{
    public class GeneralConfiguration : Configurable
    {
        #region Constants
        private const LogLevelType DEFAULT_LOG_LEVEL = LogLevelType.Information;

        private const string DEFAULT_VERSIONING_LOCATION = @"https://api.vendor.example/";
        private const string DEFAULT_INSTITUTION_INFORMATION_LOCATION = @"institutions/get-details";
        private const string DEFAULT_VERSION_INFORMATION_LOCATION = @"api/client/get-version-info";
        #endregion

        public GeneralConfiguration()
        {

        }

        public GeneralConfiguration(LogLevelType logLevel)
        {
            LogLevel = logLevel;
        }

        /// <summary>
        /// Nullable so that a level absent from the loaded file can be told apart from a set one
        /// and defaulted in Prepare; the constructor that takes a level sets it directly.
        /// </summary>
        public LogLevelType? LogLevel
        {
            get;
            set;
        }

        public string VersioningLocation
        {
            get;
            set;
        }
        public string InstitutionInformationLocation
        {
            get;
            set;
        }
        public string VersionInformationLocation
        {
            get;
            set;
        }

        public override void Prepare(ILogger logger)
        {
            // Runs after deserialization or on a fresh instance; values already present are never
            // overwritten.
            if (LogLevel == null)
            {
                LogLevel = DEFAULT_LOG_LEVEL;
            }

            if (VersioningLocation == null)
            {
                VersioningLocation = DEFAULT_VERSIONING_LOCATION;
            }

            if (InstitutionInformationLocation == null)
            {
                InstitutionInformationLocation = DEFAULT_INSTITUTION_INFORMATION_LOCATION;
            }
            if (VersionInformationLocation == null)
            {
                VersionInformationLocation = DEFAULT_VERSION_INFORMATION_LOCATION;
            }
        }
    }
}
