/*
 * Holds the registry key paths and value names the program uses to find Citrix Dazzle, Elmerix and
 * StreamingCore settings. Each member is a read-only static property that returns a fixed string.
 * Members that end in Key, Root or a path with backslashes are subkey paths relative to a hive.
 * The hive is chosen by the reader or writer that uses them, not here. The others are value names
 * to look up under one of those keys. Some value names repeat: CitrixSelfServicePath and
 * InstallDir are both "InstallDir", and CitrixVersion and Version are both "Version", so either
 * name reads the same value under a given key.
 */
using System;

namespace BrataNo.Core.Common.RegistryAccess
{
    public class RegistryConstants
    {
        public static string CitrixRegistryRootDazzle
        {
            get { return @"Software\Citrix\Dazzle"; }
        }

        /// <summary>
        /// In the 64-bit registry view this explicit WOW6432Node path reaches the same key that a
        /// 32-bit view shows as Software\Citrix\Dazzle, so code can reach 32-bit Citrix data
        /// without switching views.
        /// </summary>
        public static string CitrixRegistryRootDazzle32
        {
            get { return @"Software\WOW6432Node\Citrix\Dazzle"; }
        }

        public static string CitrixSelfServicePath
        {
            get { return "InstallDir"; }
        }

        public static string CitrixVersion
        {
            get { return "Version"; }
        }

        public static string CitrixSelfServiceLauncher
        {
            get { return "Launcher"; }
        }

        /// <summary>
        /// This is a child of CitrixRegistryRootDazzle, and its subkeys are the places where the
        /// per-server values below, such as sessionUrl and resourcesUrl, are looked up.
        /// </summary>
        public static string CitrixAllServers
        {
            get { return @"Software\Citrix\Dazzle\Sites"; }
        }

        public static string CitrixServerSessionUrl
        {
            get { return "sessionUrl"; }
        }

        public static string CitrixServerResourcesUrl
        {
            get { return "resourcesUrl"; }
        }

        public static string CitrixServerTokenServiceUrl
        {
            get { return "tokenServiceUrl"; }
        }

        public static string CitrixServerTokenValidationUrl
        {
            get { return "tokenValidationUrl"; }
        }

        public static string CitrixServerLastRefreshTime
        {
            get { return "LastRefreshTime"; }
        }

        public static string CitrixAppRefreshTimeout
        {
            get { return "CitrixAppRefreshTimeout"; }
        }

        public static string CitrixWaitForCitrixAuth
        {
            get { return "WaitForCitrixAuth"; }
        }

        /// <summary>
        /// The minimum and maximum value names are a pair that bound one interval in milliseconds;
        /// the code here does not check that the minimum is less than the maximum.
        /// </summary>
        public static string CitrixInitialRefreshMinMs
        {
            get { return "InitialRefreshMinMs"; }
        }

        public static string CitrixInitialRefreshMaxMs
        {
            get { return "InitialRefreshMaxMs"; }
        }

        public static string ElmerixRegistryRoot
        {
            get { return @"Software\Elmerix"; }
        }

        public static string ElmerixHubKey
        {
            get { return @"Software\Elmerix\Hub"; }
        }

        /// <summary>
        /// These are value names as they stand; they are read from a key chosen by the caller, not
        /// tied to a path here.
        /// </summary>
        public static string InstitutionOwned
        {
            get { return "SVORUO"; }
        }

        public static string OnSiteOverride
        {
            get { return "SVOROS"; }
        }

        public static string BaseUrl
        {
            get { return "BaseUrl"; }
        }

        public static string InstitutionId
        {
            get { return "InstitutionId"; }
        }

        public static string InstallDir
        {
            get { return "InstallDir"; }
        }

        public static string MessageFormat
        {
            get { return "MessageFormat"; }
        }

        public static string Version
        {
            get { return "Version"; }
        }

        /// <summary>
        /// This value name is not under the Elmerix root; the key this class keeps outside that
        /// root is ElmerixWindowsIdKey.
        /// </summary>
        public static string WindowsId
        {
            get { return "S2WindowsId"; }
        }

        /// <summary>
        /// This is the shared Windows CurrentVersion key, not a key under the Elmerix root, so
        /// writes here land beside system values.
        /// </summary>
        public static string ElmerixWindowsIdKey
        {
            get { return @"Software\Microsoft\Windows\CurrentVersion"; }
        }

        public static string ShowInitializationSplash
        {
            get { return "ShowInitializationSplash"; }
        }

        public static string IgnoreSCCM
        {
            get { return "IgnoreSCCM"; }
        }

        public static string IgnoreCitrix
        {
            get { return "IgnoreCitrix"; }
        }

        public static string DisableUpdateChecks
        {
            get { return "DisableUpdateChecks"; }
        }

        public static string DisablePreDeploy
        {
            get { return "DisablePreDeploy"; }
        }

        /// <summary>
        /// The uppercase SOFTWARE makes no difference, because registry key names are compared
        /// case-insensitively. AppEvent and Driver below are direct subkeys of this Settings key.
        /// </summary>
        public static string StreamingCoreSettingsKey
        {
            get { return @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings"; }
        }

        public static string StreamingCoreAppEventKey
        {
            get { return @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings\AppEvent"; }
        }

        public static string StreamingCoreDriverKey
        {
            get { return @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings\Driver"; }
        }

        /// <summary>
        /// The three names below are value names under the StreamingCore keys above, not key paths.
        /// </summary>
        public static string StreamingCoreDisableLocalPagingProperty
        {
            get { return @"DisableLocalPaging"; }
        }

        public static string StreamingCoreAllowLocalSystemProperty
        {
            get { return @"AllowLocalSystem"; }
        }

        public static string StreamingCorePhysicalLayerModeProperty
        {
            get { return @"PhysicalLayerMode"; }
        }
    }
}
