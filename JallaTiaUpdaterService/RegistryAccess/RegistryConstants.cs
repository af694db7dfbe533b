/*
 * Names registry key paths and value names shared by the service: the Elmerix root with its value
 * names, and the StreamingCore settings subkeys with the three DWORD value names that
 * InstallManager sets. Paths are relative to a hive the caller chooses.
 */
namespace JallaTiaUpdaterService.RegistryAccess
{
    public static class RegistryConstants
    {
        /// <summary>
        /// Registry paths are case-insensitive, so this names the same key as the SOFTWARE\Elmerix
        /// used by RegistryManager.
        /// </summary>
        public const string ElmerixHubRegistryRoot = @"Software\Elmerix";
        public const string InstitutionOwned = "SVORUO";
        public const string OnSiteOverride = "SVOROS";
        public const string BaseUrl = "BaseUrl";
        public const string InstitutionId = "InstitutionId";
        public const string InstallDir = "InstallDir";
        public const string MessageFormat = "MessageFormat";

        public const string StreamingCoreSettingsKey = @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings";
        public const string StreamingCoreAppEventKey = @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings\AppEvent";
        public const string StreamingCoreDriverKey = @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings\Driver";
        public const string StreamingCoreDisableLocalPagingProperty = "DisableLocalPaging";
        public const string StreamingCoreAllowLocalSystemProperty = "AllowLocalSystem";
        public const string StreamingCorePhysicalLayerModeProperty = "PhysicalLayerMode";
    }
}
