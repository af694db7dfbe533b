using System;
using System.Windows;
using BrataNo.Core.Common.CommonTypes.Launcher;
using BrataNo.Core.Common.CommonTypes.Versioning;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Context;
using BrataNo.UserInterface.Mediators;

namespace BrataNo.UserInterface.Controllers.Launcher
{
    /// <summary>
    /// Launcher page controller: on the start-up update check it asks the hub for versioning data,
    /// installs or updates a pre-deployed Cloudpaging Player, and then lets the application go on
    /// to the validation page through the mediator's LauncherInstalled.
    /// </summary>
    public class LauncherViewController : BaseController
    {
        #region Fields

        /// <summary>
        /// Launcher installation status text.
        /// </summary>
        public static readonly DependencyProperty LauncherInstallationStatusTextProperty =
            DependencyProperty.Register("LauncherInstallationStatusText", typeof(string), typeof(LauncherViewController));

        private static string EnabledOption { get { return "1"; } }

        #endregion Fields

        #region Constructor

        public LauncherViewController(ApplicationContext context, Mediator mediator)
            : base(context, mediator)
        {
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets or sets the launcher installation status text.
        /// </summary>
        public string LauncherInstallationStatusText
        {
            get { return (string)GetValue(LauncherInstallationStatusTextProperty); }
            set { SetValue(LauncherInstallationStatusTextProperty, value); }
        }

        #endregion Properties

        #region Methods

        protected override void AttachHandlersHook()
        {
            Mediator.CheckForUpdates += OnCheckForUpdates;
            Services.DataRequestService.VersioningDataAquired += OnVersioningDataAquired;
            Services.LauncherService.LauncherInstalled += OnLauncherInstalled;
            Services.LauncherService.LauncherUpdated += OnLauncherUpdated;
            Services.LauncherService.LauncherInstallationError += OnLauncherInstallationError;
        }

        protected override void DetachHandlersHook()
        {
            Mediator.CheckForUpdates -= OnCheckForUpdates;
            Services.DataRequestService.VersioningDataAquired -= OnVersioningDataAquired;
            Services.LauncherService.LauncherInstalled -= OnLauncherInstalled;
            Services.LauncherService.LauncherUpdated -= OnLauncherUpdated;
            Services.LauncherService.LauncherInstallationError -= OnLauncherInstallationError;
        }

        private void OnCheckForUpdates(object sender, EventArgs e)
        {
            Logger.LogInformation(this, "Checking for updates.");
            Services.DataRequestService.GetVersioningData();
        }

        /// <summary>
        /// Keeps the versioning data in the session; a pre-deployed player is installed when it is
        /// missing and updated when it is below the minimum version, anything else goes on at once.
        /// </summary>
        private void OnVersioningDataAquired(object sender, VersioningDataAquiredEventArgs e)
        {
            if (e.Status != VersioningDataAquiredStatus.Success)
            {
                Logger.LogWarning(this, "Versioning data was not acquired (" + e.Status + "). Going on without update check.");
                InvokeInGuiThread(SetStatusText, Session.Language.HubCommunicationError);
                InvokeInGuiThread(Mediator.AlertLauncherInstalled);
                return;
            }

            Session.UpgradeResponse = e.VersioningData;
            InvokeInGuiThread(SetStatusText, Session.Language.VersioningDataAquired);

            var cloudpaging = e.VersioningData?.ResponseData?.Cloudpaging;
            var disablePreDeploy = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.DisablePreDeploy);
            if (cloudpaging == null || !JsonUpgradeAppInstallationType.PreDeploy.Equals(cloudpaging.InstallationType) ||
                EnabledOption.Equals(disablePreDeploy))
            {
                InvokeInGuiThread(Mediator.AlertLauncherInstalled);
                return;
            }

            try
            {
                if (!Services.LauncherService.IsLauncherInstalled())
                {
                    Logger.LogInformation(this, "Pre-deploying the Cloudpaging Player.");
                    InvokeInGuiThread(SetStatusText, Session.Language.LauncherInstallation);
                    Services.LauncherService.InstallLauncher(cloudpaging);
                }
                else if (!Services.LauncherService.IsUpToDate(cloudpaging))
                {
                    Logger.LogInformation(this, "Updating the pre-deployed Cloudpaging Player.");
                    InvokeInGuiThread(SetStatusText, Session.Language.UpdatingLauncher);
                    Services.LauncherService.UpdateLauncher(cloudpaging);
                }
                else
                {
                    InvokeInGuiThread(Mediator.AlertLauncherInstalled);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while pre-deploying the Cloudpaging Player.", ex);
                OnLauncherInstallationError(this, EventArgs.Empty);
            }
        }

        private void OnLauncherInstalled(object sender, LauncherInstalledEventArgs e)
        {
            Logger.LogInformation(this, "Cloudpaging Player installed.");
            InvokeInGuiThread(Mediator.AlertLauncherInstalled);
        }

        private void OnLauncherUpdated(object sender, LauncherUpdatedEventArgs e)
        {
            Logger.LogInformation(this, "Cloudpaging Player updated.");
            InvokeInGuiThread(Mediator.AlertLauncherInstalled);
        }

        /// <summary>
        /// The error is shown and logged; an on-demand launch installs the player later.
        /// </summary>
        private void OnLauncherInstallationError(object sender, EventArgs e)
        {
            Logger.LogError(this, "Cloudpaging Player installation failed.");
            InvokeInGuiThread(SetStatusText, Session.Language.LauncherInstallationError);
            InvokeInGuiThread(Mediator.AlertLauncherInstalled);
        }

        private void SetStatusText(string text)
        {
            LauncherInstallationStatusText = text;
        }

        #endregion Methods
    }
}
