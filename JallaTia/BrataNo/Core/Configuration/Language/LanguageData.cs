/*
 * Holds every text the screens show, one string property per text, so that XmlSerializer can read
 * and write it as a language file. ConfigurationFactory.CreateLanguageData either deserializes the
 * file or constructs an empty instance, then calls Prepare, then writes the result back to the
 * language folder unless the file could not be read. Prepare has to run between loading and
 * writing: it turns every null text into its English default. That way the rewritten file lists
 * every element, and callers never get a null text for a text that the file left out.
 */
using System.Linq;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Configuration.Language
{
    /// <summary>
    /// Every on-screen text; values absent from the language file get the English defaults in
    /// Prepare.
    /// </summary>
    public class LanguageData : Configurable
    {
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor, and CreateLanguageData also
        /// calls it directly when no file could be loaded. Every text starts out null here, which
        /// is what tells Prepare to fill it in.
        /// </summary>
        public LanguageData()
        {

        }

        /// <summary>
        /// Each public get/set property maps to an XML element with the same name. Renaming a
        /// property makes existing language files lose that text on the next load: the old element
        /// is no longer matched, the English default is used, and the rewritten file then holds the
        /// new name.
        /// </summary>
        public string CloseButton
        {
            get;
            set;
        }
        public string LaterButton
        {
            get;
            set;
        }
        public string UpdateNowButton
        {
            get;
            set;
        }
        /// <summary>
        /// These texts belong to the update dialog. UpdateAvailable and UpdateRequired are separate
        /// entries, so a translation can word an optional update and a forced update differently.
        /// </summary>
        public string UpdateAvailable
        {
            get;
            set;
        }
        public string UpdateRequired
        {
            get;
            set;
        }
        public string UpdateNowRequest
        {
            get;
            set;
        }
        public string WaitForUpdate
        {
            get;
            set;
        }
        public string CheckingForUpdates
        {
            get;
            set;
        }
        public string DownloadingLatestVersion
        {
            get;
            set;
        }
        public string UnpackingUpdate
        {
            get;
            set;
        }
        public string UpdatingApplication
        {
            get;
            set;
        }
        public string FinalisingUpdate
        {
            get;
            set;
        }
        public string InvalidUpdateLocation
        {
            get;
            set;
        }
        /// <summary>
        /// The eleven properties from here to InvalidServiceMessage all default to the same
        /// sentence, and only the bracketed number differs. A translation that leaves out the
        /// number makes these errors impossible to tell apart on screen.
        /// </summary>
        public string InvalidUpdateMessageFormat
        {
            get;
            set;
        }
        public string InvalidDownloadPackageStage
        {
            get;
            set;
        }
        public string InvalidUpdateServerResponse
        {
            get;
            set;
        }
        public string InvalidUpdateRequest
        {
            get;
            set;
        }
        public string InvalidUpdateResponse
        {
            get;
            set;
        }
        public string InvalidPackageLocation
        {
            get;
            set;
        }
        public string InvalidVersion
        {
            get;
            set;
        }
        public string PackageLocationAccessDenied
        {
            get;
            set;
        }
        public string InvalidPackageFileFormat
        {
            get;
            set;
        }
        public string InvalidUpdateProcedure
        {
            get;
            set;
        }
        public string InvalidServiceMessage
        {
            get;
            set;
        }
        /// <summary>
        /// The properties from here down to LaunchBePatient are progress messages for the
        /// validation and launch steps. Each is filled on its own in Prepare, so a file may
        /// translate only some of them.
        /// </summary>
        public string ValidationRequestReceived
        {
            get;
            set;
        }
        public string LaunchRequestReceived
        {
            get;
            set;
        }
        public string RetrieveMessageRequestReceived
        {
            get;
            set;
        }
        public string DeviceInfoGathered
        {
            get;
            set;
        }
        public string LaunchingDependency
        {
            get;
            set;
        }
        public string TokenFileDownloaded
        {
            get;
            set;
        }
        public string ExecutingLaunchRequest
        {
            get;
            set;
        }
        public string LaunchingApplication
        {
            get;
            set;
        }
        public string ValidatingSession
        {
            get;
            set;
        }
        public string SendingValidationData
        {
            get;
            set;
        }
        public string ValidationDataSent
        {
            get;
            set;
        }
        public string CheckLauncherInstalled
        {
            get;
            set;
        }
        public string LauncherInstalled
        {
            get;
            set;
        }
        public string LauncherInstallationError
        {
            get;
            set;
        }
        public string LauncherInstallation
        {
            get;
            set;
        }
        public string LaunchBePatient
        {
            get;
            set;
        }
        /// <summary>
        /// SplashScreenStatus defaults to "Initializing..." and, like every other text, is only
        /// replaced when null. An empty element in the file therefore blanks the splash status
        /// rather than restoring the default.
        /// </summary>
        public string SplashScreenStatus
        {
            get;
            set;
        }
        public string SessionValidated
        {
            get;
            set;
        }
        public string GatheringDeviceInfo
        {
            get;
            set;
        }
        public string PreparingSccmLaunch
        {
            get;
            set;
        }
        public string LaunchError
        {
            get;
            set;
        }
        public string ValidationError
        {
            get;
            set;
        }
        public string DataRequestError
        {
            get;
            set;
        }
        public string UpdatingLauncher
        {
            get;
            set;
        }
        public string VersioningDataAquired
        {
            get;
            set;
        }
        public string LauncherUpdated
        {
            get;
            set;
        }
        /// <summary>
        /// The properties ending in MainState hold the short headline for a state, such as "Launch
        /// Error". The matching texts without that suffix, such as LaunchError, hold the longer
        /// status line. The two are set independently, so they can disagree in a partial
        /// translation.
        /// </summary>
        public string ValidatingSessionMainState
        {
            get;
            set;
        }
        public string LaunchingApplicationMainState
        {
            get;
            set;
        }
        public string ValidationErrorMainState
        {
            get;
            set;
        }
        public string LaunchErrorMainState
        {
            get;
            set;
        }
        /// <summary>
        /// The four properties ending in AdditionalInformation for launch, validation, launcher and
        /// hub all default to "Something went wrong". A file can still give each one its own
        /// wording.
        /// </summary>
        public string LaunchAdditionalInformation
        {
            get;
            set;
        }
        public string ValidationAdditionalInformation
        {
            get;
            set;
        }
        public string ContactSupportRequired
        {
            get;
            set;
        }
        /// <summary>
        /// LauncherInstallationMainState and LauncherUpdateMainState both default to "Getting
        /// things ready", but they are separate elements, so installation and update can show
        /// different headlines.
        /// </summary>
        public string LauncherInstallationMainState
        {
            get;
            set;
        }
        public string LauncherUpdateMainState
        {
            get;
            set;
        }
        public string LauncherInstallationErrorMainState
        {
            get;
            set;
        }
        public string LauncherAdditionalInformation
        {
            get;
            set;
        }
        public string HubCommunicationErrorMainState
        {
            get;
            set;
        }
        public string HubCommunicationAdditionalInformation
        {
            get;
            set;
        }
        public string HubCommunicationError
        {
            get;
            set;
        }
        /// <summary>
        /// RestartRequiredAdditionalInformation and RestartRequiredOnLaunchAdditionalInformation
        /// differ only in their default ending: finishing the update versus finishing the launcher
        /// install.
        /// </summary>
        public string RestartRequiredAdditionalInformation
        {
            get;
            set;
        }
        public string RestartRequiredOnLaunchAdditionalInformation
        {
            get;
            set;
        }
        /// <summary>
        /// RestartWindowsButton is declared here, away from the other buttons, while Prepare checks
        /// it right after LaterButton. Where a property sits makes no difference to defaulting,
        /// because each check stands alone.
        /// </summary>
        public string RestartWindowsButton
        {
            get;
            set;
        }
        public string RestartRequired
        {
            get;
            set;
        }
        public string UpdatesApplied
        {
            get;
            set;
        }

        /// <summary>
        /// The Updater-prefixed texts are used by the update screens. Both UpdaterMainUpdating and
        /// UpdaterMainUpdateFailed embed the product name in their defaults.
        /// </summary>
        public string UpdaterCheckingCompatibility
        {
            get;
            set;
        }
        public string UpdaterPreparingForUpdate
        {
            get;
            set;
        }
        public string UpdaterStartingUpdate
        {
            get;
            set;
        }
        public string UpdaterMessageContactSupport
        {
            get;
            set;
        }
        public string UpdaterMainUpdating
        {
            get;
            set;
        }
        public string UpdaterMainUpdateFailed
        {
            get;
            set;
        }
        /// <summary>
        /// The texts for the VMware client, the Parallels client and Citrix follow the same pattern
        /// as the rest: null means the file left them out, so Prepare supplies English.
        /// </summary>
        public string InitializationVmwareCheck
        {
            get;
            set;
        }
        public string InitializationVmwareInstalling
        {
            get;
            set;
        }
        public string InitializationVmwareError
        {
            get;
            set;
        }
        public string LaunchVmwarePreparingLaunch
        {
            get;
            set;
        }
        public string InitializationParallelsCheck
        {
            get;
            set;
        }
        public string InitializationParallelsInstalling
        {
            get;
            set;
        }
        public string InitializationParallelsError
        {
            get;
            set;
        }
        public string ReadingInfoFromCitrix
        {
            get;
            set;
        }
        public string SetCitrixWaitingState
        {
            get;
            set;
        }

        /// <summary>
        /// Only null is replaced, so an empty element in the file keeps an empty text on screen.
        /// Each field is independent, so a partial translation mixes with English.
        /// </summary>
        public override void Prepare(ILogger logger)
        {
            // Worked example: for a file that holds only a CloseButton element with a translated
            // word, this check keeps that word. Every later check finds null and assigns English,
            // and the factory then writes all the elements back, so the file on disk becomes a
            // complete template for translators.
            if (CloseButton == null)
            {
                CloseButton = "Close";
            }
            if (LaterButton == null)
            {
                LaterButton = "Later";
            }
            // This check sits out of declaration order. That is harmless, since no default depends
            // on another property.
            if (RestartWindowsButton == null)
            {
                RestartWindowsButton = "Reboot now";
            }
            if (UpdateNowButton == null)
            {
                UpdateNowButton = "Update Now";
            }
            if (UpdateAvailable == null)
            {
                UpdateAvailable = "Making sure you're up to date";
            }
            if (UpdateRequired == null)
            {
                UpdateRequired = "JallaTia requires an update";
            }
            if (UpdateNowRequest == null)
            {
                UpdateNowRequest = "Click 'Update Now' to begin the update process";
            }
            if (WaitForUpdate == null)
            {
                WaitForUpdate = "Please be patient while we update you";
            }
            if (CheckingForUpdates == null)
            {
                CheckingForUpdates = "Checking for updates";
            }
            if (DownloadingLatestVersion == null)
            {
                DownloadingLatestVersion = "Downloading update";
            }
            if (UnpackingUpdate == null)
            {
                UnpackingUpdate = "Preparing update";
            }
            if (UpdatingApplication == null)
            {
                UpdatingApplication = "Applying update";
            }
            if (FinalisingUpdate == null)
            {
                FinalisingUpdate = "Finishing update";
            }
            if (InvalidUpdateLocation == null)
            {
                InvalidUpdateLocation = "Invalid update location";
            }
            if (InvalidUpdateMessageFormat == null)
            {
                // Codes 101 to 111 tell these errors apart, as the shown text is otherwise
                // identical.
                InvalidUpdateMessageFormat = "Error applying update [101]";
            }
            // The remaining error codes continue from 102 to 111 in the same order as the property
            // declarations. A translator can match codes to elements by following the file.
            if (InvalidDownloadPackageStage == null)
            {
                InvalidDownloadPackageStage = "Error applying update [102]";
            }
            if (InvalidUpdateServerResponse == null)
            {
                InvalidUpdateServerResponse = "Error applying update [103]";
            }
            if (InvalidUpdateRequest == null)
            {
                InvalidUpdateRequest = "Error applying update [104]";
            }
            if (InvalidUpdateResponse == null)
            {
                InvalidUpdateResponse = "Error applying update [105]";
            }
            if (InvalidPackageLocation == null)
            {
                InvalidPackageLocation = "Error applying update [106]";
            }
            if (InvalidVersion == null)
            {
                InvalidVersion = "Error applying update [107]";
            }
            if (PackageLocationAccessDenied == null)
            {
                PackageLocationAccessDenied = "Error applying update [108]";
            }
            if (InvalidPackageFileFormat == null)
            {
                InvalidPackageFileFormat = "Error applying update [109]";
            }
            if (InvalidUpdateProcedure == null)
            {
                InvalidUpdateProcedure = "Error applying update [110]";
            }
            if (InvalidServiceMessage == null)
            {
                InvalidServiceMessage = "Error applying update [111]";
            }
            // UpdatesApplied is declared next to RestartRequired but checked here among the update
            // texts. As with every check, only its null test matters.
            if (UpdatesApplied == null)
            {
                UpdatesApplied = "Updates applied";
            }
            if (ValidationRequestReceived == null)
            {
                ValidationRequestReceived = "Preparing to validate device";
            }
            if (LaunchRequestReceived == null)
            {
                LaunchRequestReceived = "Preparing to launch app";
            }
            if (RetrieveMessageRequestReceived == null)
            {
                RetrieveMessageRequestReceived = "Retrieving message from Hub";
            }
            if (DeviceInfoGathered == null)
            {
                DeviceInfoGathered = "Preparing to send device info";
            }
            if (LaunchingDependency == null)
            {
                LaunchingDependency = "Installing required add-ons";
            }
            if (TokenFileDownloaded == null)
            {
                TokenFileDownloaded = "Authorization received";
            }
            if (ExecutingLaunchRequest == null)
            {
                ExecutingLaunchRequest = "Requesting authorization";
            }
            // LaunchingApplication ("Starting your app") and LaunchingApplicationMainState
            // ("Launching app") are distinct entries for the status line and the headline.
            if (LaunchingApplication == null)
            {
                LaunchingApplication = "Starting your app";
            }
            if (ValidatingSession == null)
            {
                ValidatingSession = "Starting validation";
            }
            if (SendingValidationData == null)
            {
                SendingValidationData = "Sending device info";
            }
            if (ValidationDataSent == null)
            {
                ValidationDataSent = "Device info sent";
            }
            // The four Cloudpaging Player texts that follow are checking, installed, error and
            // installing. Each one is defaulted separately.
            if (CheckLauncherInstalled == null)
            {
                CheckLauncherInstalled = "Checking for Cloudpaging Player";
            }
            if (LauncherInstalled == null)
            {
                LauncherInstalled = "Cloudpaging Player installed";
            }
            if (LauncherInstallationError == null)
            {
                LauncherInstallationError = "Error installing Cloudpaging player";
            }
            if (LauncherInstallation == null)
            {
                LauncherInstallation = "Installing Cloudpaging Player";
            }
            if (LaunchBePatient == null)
            {
                LaunchBePatient = "Your application will be available shortly. Please be patient.";
            }
            if (SplashScreenStatus == null)
            {
                SplashScreenStatus = "Initializing...";
            }
            if (SessionValidated == null)
            {
                SessionValidated = "Validation complete";
            }
            if (GatheringDeviceInfo == null)
            {
                GatheringDeviceInfo = "Gathering device information";
            }
            if (PreparingSccmLaunch == null)
            {
                PreparingSccmLaunch = "Preparing SCCM Launch";
            }
            if (LaunchError == null)
            {
                LaunchError = "Error launching app";
            }
            if (ValidationError == null)
            {
                ValidationError = "Error validating device";
            }
            if (DataRequestError == null)
            {
                DataRequestError = "Unable to contact server";
            }
            if (UpdatingLauncher == null)
            {
                UpdatingLauncher = "Updating launcher";
            }
            if (VersioningDataAquired == null)
            {
                VersioningDataAquired = "Retrieving update info";
            }
            if (LauncherUpdated == null)
            {
                LauncherUpdated = "Launcher updated";
            }
            // HubCommunicationError defaults to the bare word "Error". The fuller wording lives in
            // HubCommunicationErrorMainState and HubCommunicationAdditionalInformation, which are
            // set further down.
            if (HubCommunicationError == null)
            {
                HubCommunicationError = "Error";
            }
            if (RestartRequired == null)
            {
                RestartRequired = "Restart required";
            }
            if (ValidatingSessionMainState == null)
            {
                ValidatingSessionMainState = "Validating your session";
            }
            if (LaunchingApplicationMainState == null)
            {
                LaunchingApplicationMainState = "Launching app";
            }
            if (ValidationErrorMainState == null)
            {
                ValidationErrorMainState = "Validation Error";
            }
            if (LaunchErrorMainState == null)
            {
                LaunchErrorMainState = "Launch Error";
            }
            // The same default string is assigned here and in the next check. Changing one does
            // not change the other.
            if (LauncherInstallationMainState == null)
            {
                LauncherInstallationMainState = "Getting things ready";
            }
            if (LauncherUpdateMainState == null)
            {
                LauncherUpdateMainState = "Getting things ready";
            }
            if (LauncherInstallationErrorMainState == null)
            {
                LauncherInstallationErrorMainState = "Initialization Error";
            }
            if (HubCommunicationErrorMainState == null)
            {
                HubCommunicationErrorMainState = "Update Error";
            }
            // Four checks in a row assign "Something went wrong". Each keeps any text the file
            // gave it.
            if (LaunchAdditionalInformation == null)
            {
                LaunchAdditionalInformation = "Something went wrong";
            }
            if (ValidationAdditionalInformation == null)
            {
                ValidationAdditionalInformation = "Something went wrong";
            }
            if (LauncherAdditionalInformation == null)
            {
                LauncherAdditionalInformation = "Something went wrong";
            }
            if (HubCommunicationAdditionalInformation == null)
            {
                HubCommunicationAdditionalInformation = "Something went wrong";
            }
            if (RestartRequiredAdditionalInformation == null)
            {
                RestartRequiredAdditionalInformation = "Please restart your computer to finish updating";
            }
            if (RestartRequiredOnLaunchAdditionalInformation == null)
            {
                RestartRequiredOnLaunchAdditionalInformation = "Please restart your computer to finish installing launcher";
            }
            // ContactSupportRequired and UpdaterMessageContactSupport are separate support
            // prompts, for general errors and for update errors, with different default sentences.
            if (ContactSupportRequired == null)
            {
                ContactSupportRequired = "If you need help, please contact support";
            }
            if (UpdaterMessageContactSupport == null)
            {
                UpdaterMessageContactSupport = "Please contact support if you keep seeing this message";
            }
            if (UpdaterCheckingCompatibility == null)
            {
                UpdaterCheckingCompatibility = "Checking compatibility";
            }
            if (UpdaterPreparingForUpdate == null)
            {
                UpdaterPreparingForUpdate = "Preparing for update";
            }
            if (UpdaterStartingUpdate == null)
            {
                UpdaterStartingUpdate = "Starting update";
            }
            if (UpdaterMainUpdating == null)
            {
                UpdaterMainUpdating = "Updating JallaTia";
            }
            if (UpdaterMainUpdateFailed == null)
            {
                UpdaterMainUpdateFailed = "JallaTia Update Failed";
            }
            if (InitializationVmwareCheck == null)
            {
                InitializationVmwareCheck = "Checking VMware client status...";
            }
            if (InitializationVmwareInstalling == null)
            {
                InitializationVmwareInstalling = "Installing VMware client...";
            }
            if (InitializationVmwareError == null)
            {
                InitializationVmwareError = "Error installing VMware client";
            }
            if (LaunchVmwarePreparingLaunch == null)
            {
                LaunchVmwarePreparingLaunch = "Preparing required data...";
            }
            if (InitializationParallelsCheck == null)
            {
                InitializationParallelsCheck = "Checking Parallels client status...";
            }
            if (InitializationParallelsInstalling == null)
            {
                InitializationParallelsInstalling = "Installing Parallels client...";
            }
            if (InitializationParallelsError == null)
            {
                InitializationParallelsError = "Error installing Parallels client";
            }
            if (ReadingInfoFromCitrix == null)
            {
                ReadingInfoFromCitrix = "Reading information from Citrix Receiver.";
            }
            // This is the last default. A new text property needs its own null check in this
            // method; otherwise it stays null after loading whenever the file lacks it.
            // XmlSerializer then leaves a null string out of the written file, so the element
            // never appears for translators.
            if (SetCitrixWaitingState == null)
            {
                SetCitrixWaitingState = "Waiting for Citrix Authentication.";
            }
        }
    }
}
