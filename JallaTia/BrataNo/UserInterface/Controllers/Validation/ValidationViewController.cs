namespace BrataNo.UserInterface.Controllers.Validation
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Windows;
    using System.Windows.Input;

    using Core.Common.CommonTypes.SessionValidation;
    using Core.Common.RegistryAccess;
    using Core.Common.Wrapper.Contract;
    using Core.Common.Wrapper.DataRequest;
    using Core.Context;
    using Common;
    using Mediators;
    using Core.CommonTypes.DataRequest;
    using Core.CommonTypes.Com;
    using Core.Common.CommonTypes.Generic;

    /// <summary>
    /// Validation ViewController, able to handle changes caused by the user, browser and validation events.
    /// </summary>
    public class ValidationViewController : BaseController
    {
        #region Fields

        /// <summary>
        /// Used for Citrix stuff. Citrix info that will be send to a web page.
        /// </summary>
        private JsonCitrixInfo m_citrixInfo;

        /// <summary>
        /// Used for Citrix stuff. Citrix receiver path
        /// </summary>
        private string m_selfServicePath;

        /// <summary>
        /// Used for Citrix stuff. Citrix receiver version
        /// </summary>
        private string m_selfServiceVersion;

        /// <summary>
        /// Full path to SelfService.exe
        /// </summary>
        private string m_selfServiceLauncher;

        /// <summary>
        /// Citrix available resources, only the name of the resource and server where it comes from
        /// </summary>
        Dictionary<string, string[]> m_citrixAvailableResourcesDict;

        /// <summary>
        /// Output from Self Serivce JSON file
        /// </summary>
        Dictionary<string, string> m_citrixCommandLaunchLines;

        /// <summary>
        /// Is Citrix installed
        /// </summary>
        private bool isCitrixInstalled;

        /// <summary>
        /// Validation session identifier. 
        /// </summary>
        private string m_sessionId = string.Empty;

        /// <summary>
        /// Validation return uri. 
        /// </summary>
        private string m_returnUrl = string.Empty;

        /// <summary>
        /// Host of the Citrix server is the key. ServerID is the value in struct.
        /// </summary>
        Dictionary <string, CitrixServersIDStruct> m_citrixServersWeCareAboutDict;

        /// <summary>
        /// Launch request received.
        /// </summary>
        private JsonVirtualLaunchRequest m_launchRequest;

        /// <summary>
        /// Validation base url.
        /// </summary>
        private string m_baseUrl = string.Empty;

        #endregion

        #region Constructors and Destructors
        /// <summary>
        /// Initializes a new instance of the validation view controller.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="mediator">The mediator.</param>
        public ValidationViewController(ApplicationContext context, Mediator mediator)
            : base(context, mediator)
        {
            this.IsCloseButtonVisible = false;
            this.IsUpdateButtonVisible = false;
            this.IsProgressBarVisible = true;
            this.IsRestartWindowsButtonVisible = false;
            this.CloseApplicationCommand = new CommandHandler(() => this.InvokeInGuiThread(this.Mediator.AlertCloseApplication));
            this.UpdateApplicationCommand = new CommandHandler(() => this.InvokeInGuiThread(this.Mediator.AlertUpdateApplicationInitialised));
            this.RestartWindowsCommand = new CommandHandler(() => this.InvokeInGuiThread(this.Mediator.AlertRestartWindows));
            this.m_localApplicationLauncher = new Utilities.LocalApplicationLauncher.LocalApplicationLauncher(this.Logger);
            this.m_messageDownloader = new Utilities.MessageDownloader.MessageDownloader(this.Context.Session.ConfigurationBuilder, this.Logger);
            this.m_citrixInfo = new JsonCitrixInfo();
            this.m_citrixInfo.ReceiverInstalled = false;
            this.m_citrixInfo.ReceiverVersion = "";
            this.m_citrixInfo.AvailableResources = null;
            this.serviceChannelFactory = this.GetServiceChannelFactory();
        }

        #endregion
        #region Properties

        /// <summary>
        /// Gets or sets the progress bar value.
        /// </summary>
        public int ProgressValue
        {
            get { return (int)this.GetValue(ProgressValueProperty); }
            set { this.SetValue(ProgressValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the validation status text.
        /// </summary>
        public string ValidationStatusText
        {
            get { return (string)this.GetValue(ValidationStatusTextProperty); }
            set { this.SetValue(ValidationStatusTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the close button is visible.
        /// </summary>
        public bool IsCloseButtonVisible
        {
            get { return (bool)this.GetValue(IsCloseButtonVisibleProperty); }
            set { this.SetValue(IsCloseButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the restart windows button is visible.
        /// </summary>
        public bool IsRestartWindowsButtonVisible
        {
            get { return (bool)this.GetValue(IsRestartWindowsButtonVisibleProperty); }
            set { this.SetValue(IsRestartWindowsButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the update button is visible.
        /// </summary>
        public bool IsUpdateButtonVisible
        {
            get { return (bool)this.GetValue(IsUpdateButtonVisibleProperty); }
            set { this.SetValue(IsUpdateButtonVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the progress bar is visible.
        /// </summary>
        public bool IsProgressBarVisible
        {
            get { return (bool)this.GetValue(IsProgressBarVisibleProperty); }
            set { this.SetValue(IsProgressBarVisibleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'Later' button text.
        /// </summary>
        public string LaterButtonText
        {
            get { return (string)this.GetValue(LaterButtonTextProperty); }
            set { this.SetValue(LaterButtonTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'Update' button text.
        /// </summary>
        public string UpdateButtonText
        {
            get { return (string)this.GetValue(UpdateButtonTextProperty); }
            set { this.SetValue(UpdateButtonTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'Close' button text.
        /// </summary>
        public string CloseButtonText
        {
            get { return (string)this.GetValue(CloseButtonTextProperty); }
            set { this.SetValue(CloseButtonTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the 'Restart Windows' button text.
        /// </summary>
        public string RestartWindowsButtonText
        {
            get { return (string)this.GetValue(RestartWindowsButtonTextProperty); }
            set { this.SetValue(RestartWindowsButtonTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the update main state text.
        /// </summary>
        public string MainStateText
        {
            get { return (string)this.GetValue(MainStateTextProperty); }
            set { this.SetValue(MainStateTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the additional information text.
        /// </summary>
        public string AdditionalInformationText
        {
            get { return (string)this.GetValue(AdditionalInformationTextProperty); }
            set { this.SetValue(AdditionalInformationTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the contact support text.
        /// </summary>
        public string ContactSupportText
        {
            get { return (string)this.GetValue(ContactSupportTextProperty); }
            set { this.SetValue(ContactSupportTextProperty, value); }
        }

        #endregion

        #region Command properties

        /// <summary>
        /// Gets or sets the close application command.
        /// </summary>
        public ICommand CloseApplicationCommand { get; private set; }

        /// <summary>
        /// Gets or sets the update application command.
        /// </summary>
        public ICommand UpdateApplicationCommand { get; private set; }

        /// <summary>
        /// Gets or sets the restart Windows command.
        /// </summary>
        public ICommand RestartWindowsCommand { get; private set; }


        #endregion

        #region Methods

        /// <summary>
        /// Runs when the view is refreshed.
        /// </summary>
        protected override void RefreshHook()
        {
            this.Services.DataRequestService.StartRequestMonitor();
            this.IsCloseButtonVisible = false;
            this.IsUpdateButtonVisible = false;
            this.IsRestartWindowsButtonVisible = false;
            this.IsProgressBarVisible = true;
            this.AdditionalInformationText = string.Empty;
            this.ContactSupportText = string.Empty;
        }

        /// <summary>
        /// Attaches event handlers the dependencies of this controller.
        /// </summary>
        protected override void AttachHandlersHook()
        {
            // Bind to service events
            this.Services.VerificationService.SessionValidated += this.OnSessionValidated;
            this.Services.VerificationService.SessionValidationError += this.OnValidationError;
            this.Services.DataRequestService.VirtualLaunchRequestReceived += this.OnVirtualLaunchRequestReceived;
            this.Services.DataRequestService.SccmLaunchRequestReceived += this.OnSccmLaunchRequestReceived;
            this.Services.DataRequestService.CitrixLaunchRequestReceived += this.OnCitrixLaunchRequestReceived;
            this.Services.DataRequestService.LocalLaunchRequestReceived += this.OnLocalLaunchRequestReceived;
            this.Services.DataRequestService.ValidateRequestReceived += this.OnValidateRequestReceived;
            this.Services.DataRequestService.ProtocolLaunchRequestReceived += this.OnProtocolLaunchRequestReceived;
            this.Services.DataRequestService.RetrieveMessageRequestReceived += this.OnRetrieveMessageRequestReceived;
            this.Services.DataRequestService.ParallelsRdpLaunchRequestReceived += this.OnParallelsRdpLaunchRequestReceived;
            this.Services.DataRequestService.ValidationDataSent += this.OnDataSent;
            this.Services.DataRequestService.DataRequestError += this.OnDataRequestError;
            this.Services.DataRequestService.UnknownMessageFormatReceived += this.OnUnknownMessageFormatReceived;
            this.Services.DataRequestService.VersioningDataAquired += this.OnVersioningDataAquired;
            this.Services.DataRequestService.DataRequestWarning += this.OnDataRequestWarning;
            this.Services.SccmComService.AvailableApplicationsQueried += this.OnAvailableApplicationsQueried;
            this.Services.SccmComService.ApplicationInstalledChecked += this.OnCheckApplicationInstalled;
            this.Services.SccmComService.SccmLaunchError += this.OnSccmLaunchError;
            this.Services.SccmComService.SccmGatheringDataError += this.OnSccmGatheringDataError;
            this.Services.SccmComService.SccmFoundApplication += this.OnSccmFoundApplication;
            this.Services.ComService.MainApplicationAdded += this.OnMainApplicationAdded;
            this.Services.ComService.MachineInfoGathered += this.OnMachineInfoGathered;
            this.Services.ComService.DependenciesLaunched += this.OnDependenciesLaunched;
            this.Services.ComService.TokenFileDownloaded += this.OnTokenFileDownloaded;
            this.Services.ComService.LaunchError += this.OnLaunchError;
            this.Services.LauncherService.LauncherInstalled += this.OnLauncherInstalled;
            this.Services.LauncherService.LauncherInstallationError += this.OnLauncherInstallationError;
            this.m_localApplicationLauncher.ApplicationLaunchSuccess += this.OnApplicationLaunchSuccess;
            this.m_localApplicationLauncher.ApplicationLaunchError += this.OnApplicationLaunchError;
            this.m_messageDownloader.MessageDownloadSuccess += this.OnMessageDownloadSuccess;
            this.m_messageDownloader.MessageDownloadError += this.OnMessageDownloadError;
            this.Services.VmwareService.VmwareLaunchSuccess += this.OnVmwareLaunchSuccess;
            this.Services.VmwareService.VmwareLaunchError += this.OnVmwareLaunchError;
            this.Services.VmwareService.VmwareLaunchProgress += this.OnVmwareLaunchProgress;
            this.Services.VmwareService.VmwareInstallationSuccess += this.OnVmwareInstallationSuccess;
            this.Services.VmwareService.VmwareInstallationNeedsRestart += this.OnVmwareInstallationNeedsRestart;
            this.Services.VmwareService.VmwareInstallationError += this.OnVmwareInstallationError;
            this.Services.ParallelsService.ParallelsLaunchSuccess += this.OnParallelsLaunchSuccess;
            this.Services.ParallelsService.ParallelsLaunchProgress += this.OnParallelsLaunchProgress;
            this.Services.ParallelsService.ParallelsLaunchError += this.OnParallelsLaunchError;
            this.Services.ParallelsService.ParallelsInstallationSuccess += this.OnParallelsInstallationSuccess;
            this.Services.ParallelsService.ParallelsInstallationNeedsRestart += this.OnParallelsInstallationNeedsRestart;
            this.Services.ParallelsService.ParallelsInstallationError += this.OnParallelsInstallationError;
            this.Services.CitrixService.CitrixLaunchSuccess += this.OnCitrixLaunchSuccess;
            this.Services.CitrixService.CitrixLaunchProgress += this.OnCitrixLaunchProgress;
            this.Services.CitrixService.CitrixLaunchError += this.OnCitrixLaunchError;

            this.Services.LauncherService.LauncherUpdated += this.OnLauncherUpdated;
        }

        /// <summary>
        /// Detaches event handlers from the dependencies of this controller.
        /// </summary>
        protected override void DetachHandlersHook()
        {
            // Unbind from service events
            this.Services.VerificationService.SessionValidated -= this.OnSessionValidated;
            this.Services.VerificationService.SessionValidationError -= this.OnValidationError;
            this.Services.DataRequestService.VirtualLaunchRequestReceived -= this.OnVirtualLaunchRequestReceived;
            this.Services.DataRequestService.SccmLaunchRequestReceived -= this.OnSccmLaunchRequestReceived;
            this.Services.DataRequestService.CitrixLaunchRequestReceived -= this.OnCitrixLaunchRequestReceived;
            this.Services.DataRequestService.LocalLaunchRequestReceived -= this.OnLocalLaunchRequestReceived;
            this.Services.DataRequestService.ValidateRequestReceived -= this.OnValidateRequestReceived;
            this.Services.DataRequestService.ProtocolLaunchRequestReceived -= this.OnProtocolLaunchRequestReceived;
            this.Services.DataRequestService.RetrieveMessageRequestReceived -= this.OnRetrieveMessageRequestReceived;
            this.Services.DataRequestService.ParallelsRdpLaunchRequestReceived -= this.OnParallelsRdpLaunchRequestReceived;
            this.Services.DataRequestService.ValidationDataSent -= this.OnDataSent;
            this.Services.DataRequestService.DataRequestError -= this.OnDataRequestError;
            this.Services.DataRequestService.UnknownMessageFormatReceived -= this.OnUnknownMessageFormatReceived;
            this.Services.DataRequestService.VersioningDataAquired -= this.OnVersioningDataAquired;
            this.Services.DataRequestService.DataRequestWarning -= this.OnDataRequestWarning;
            this.Services.SccmComService.AvailableApplicationsQueried -= this.OnAvailableApplicationsQueried;
            this.Services.SccmComService.ApplicationInstalledChecked -= this.OnCheckApplicationInstalled;
            this.Services.SccmComService.SccmLaunchError -= this.OnSccmLaunchError;
            this.Services.SccmComService.SccmGatheringDataError -= this.OnSccmGatheringDataError;
            this.Services.SccmComService.SccmFoundApplication -= this.OnSccmFoundApplication;
            this.Services.ComService.MainApplicationAdded -= this.OnMainApplicationAdded;
            this.Services.ComService.MachineInfoGathered -= this.OnMachineInfoGathered;
            this.Services.ComService.DependenciesLaunched -= this.OnDependenciesLaunched;
            this.Services.ComService.TokenFileDownloaded -= this.OnTokenFileDownloaded;
            this.Services.ComService.LaunchError -= this.OnLaunchError;
            this.Services.LauncherService.LauncherInstalled -= this.OnLauncherInstalled;
            this.Services.LauncherService.LauncherInstallationError -= this.OnLauncherInstallationError;
            this.m_localApplicationLauncher.ApplicationLaunchSuccess -= this.OnApplicationLaunchSuccess;
            this.m_localApplicationLauncher.ApplicationLaunchError -= this.OnApplicationLaunchError;
            this.m_messageDownloader.MessageDownloadSuccess -= this.OnMessageDownloadSuccess;
            this.m_messageDownloader.MessageDownloadError -= this.OnMessageDownloadError;
            this.Services.VmwareService.VmwareLaunchSuccess -= this.OnVmwareLaunchSuccess;
            this.Services.VmwareService.VmwareLaunchProgress -= this.OnVmwareLaunchProgress;
            this.Services.VmwareService.VmwareLaunchError -= this.OnVmwareLaunchError;
            this.Services.VmwareService.VmwareInstallationSuccess -= this.OnVmwareInstallationSuccess;
            this.Services.VmwareService.VmwareInstallationNeedsRestart -= this.OnVmwareInstallationNeedsRestart;
            this.Services.VmwareService.VmwareInstallationError -= this.OnVmwareInstallationError;
            this.Services.ParallelsService.ParallelsLaunchSuccess -= this.OnParallelsLaunchSuccess;
            this.Services.ParallelsService.ParallelsLaunchProgress -= this.OnParallelsLaunchProgress;
            this.Services.ParallelsService.ParallelsLaunchError -= this.OnParallelsLaunchError;
            this.Services.ParallelsService.ParallelsInstallationSuccess -= this.OnParallelsInstallationSuccess;
            this.Services.ParallelsService.ParallelsInstallationNeedsRestart -= this.OnParallelsInstallationNeedsRestart;
            this.Services.ParallelsService.ParallelsInstallationError -= this.OnParallelsInstallationError;
            this.Services.CitrixService.CitrixLaunchSuccess -= this.OnCitrixLaunchSuccess;
            this.Services.CitrixService.CitrixLaunchProgress -= this.OnCitrixLaunchProgress;
            this.Services.CitrixService.CitrixLaunchError -= this.OnCitrixLaunchError;

            this.Services.LauncherService.LauncherUpdated -= this.OnLauncherUpdated;
        }


        /// <summary>
        /// Wires up the event handler for the launcher updated event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnLauncherUpdated(object sender, Core.Common.CommonTypes.Launcher.LauncherUpdatedEventArgs e)
        {
            this.Logger.LogInformation(this, "Launcher successfully updated");

            if (!e.ToRestart)
            {
                this.InvokeInGuiThread(SetLauncherUpdatedState);
                await System.Threading.Tasks.Task.Delay(100);
                this.Services.ComService.ExecuteCloudpagingLaunchRequest(m_launchRequest);
            }
            else
            {
               this.InvokeInGuiThread(SetLauncherNeedsRestartState);
            }
        }
        /// <summary>
        /// Runs when the view selection changes away from this view.
        /// </summary>
        protected override void DisposeHook()
        {
            this.Services.DataRequestService.StopRequestMonitor();
        }

        /// <summary>
        /// Creates generic .Net 4.5 channel factory defined as content of <see cref="IUpdaterContract"/> 
        /// </summary>
        /// <returns></returns>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            return new ChannelFactory<IUpdaterContract>(
                        new NetNamedPipeBinding
                        {
                            CloseTimeout = new TimeSpan(0, 15, 0),
                            OpenTimeout = new TimeSpan(0, 15, 0),
                            ReceiveTimeout = new TimeSpan(0, 15, 0),
                            SendTimeout = new TimeSpan(0, 15, 0)
                        },
                        new System.ServiceModel.EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
        }

        /// <summary>
        /// Runs when a virtual launch request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVirtualLaunchRequestReceived(object sender, DataRequestEventArgs<JsonVirtualLaunchRequest> e)
        {
            this.Logger.LogInformation(this, "Launch request received and processed");
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            m_launchRequest = e.RequestData;
            this.InvokeInGuiThread(this.SetLaunchRequestReceivedState);

            if (this.Session.UpgradeResponse == null)
            {
                this.InvokeInGuiThread(this.SetGatheringDeviceInfoState);
                this.Services.DataRequestService.GetVersioningData();
            }
            else
            {
                // Check for the launcher.
                if (this.Services.LauncherService.IsLauncherInstalled())
                {
                    if (this.Services.LauncherService.IsUpToDate(this.Session.UpgradeResponse.ResponseData.Cloudpaging))
                    {
                        this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
                        this.Services.ComService.ExecuteCloudpagingLaunchRequest(e.RequestData);
                    }
                    else
                    {
                        this.InvokeInGuiThread(this.SetInstallingLauncherState);
                        this.Services.LauncherService.UpdateLauncher(this.Session.UpgradeResponse.ResponseData.Cloudpaging);
                    }
                }
                else
                {
                    this.InvokeInGuiThread(this.SetInstallingLauncherState);
                    this.Services.LauncherService.InstallLauncher(this.Session.UpgradeResponse.ResponseData.Cloudpaging);
                }
            }             
        }

        /// <summary>
        /// Runs when the machine info is gathered.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnMachineInfoGathered(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetDeviceInfoGatheredState);
            this.InvokeInGuiThread(this.SetLaunchingDependenciesState);
        }

        /// <summary>
        /// Runs when the dependencies are launched.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnDependenciesLaunched(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetDownloadingTokenFileState);
        }

        /// <summary>
        /// Runs when the token file is downloaded.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnTokenFileDownloaded(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetTokenFileDownloadedState);
            this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
        }

        /// <summary>
        /// Runs when the main application is launched via COM.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnMainApplicationAdded(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
        }

        /// <summary>
        /// Runs when a launch error occurs.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Wires up the event handler for the launcher installed event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnLauncherInstalled(object sender, Core.Common.CommonTypes.Launcher.LauncherInstalledEventArgs e)
        {
            // Launcher installed successfully.
            if (e.ToRestart)
            {
                this.InvokeInGuiThread(this.SetLauncherNeedsRestartState);
            }
            else
            {
                this.InvokeInGuiThread(this.SetGatheringDeviceInfoState);
                this.Services.ComService.ExecuteCloudpagingLaunchRequest(m_launchRequest);
            }
        }

        /// <summary>
        /// Wires up the event handler for the launcher installation error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnLauncherInstallationError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a protocol launch request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnProtocolLaunchRequestReceived(
            object sender, DataRequestEventArgs<JsonProtocolLaunchRequest> e)
        {
            this.InvokeInGuiThread(this.SetLaunchRequestReceivedState);
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            m_currentRequest = e.RequestData;
            
            if (this.Session.UpgradeResponse == null)
            {
                this.Services.DataRequestService.GetVersioningData();
            }
            else
            {
                // Check for the launcher & version, otherwise install or update as necessary.
                if (this.Services.VmwareService.IsLauncherInstalled()
                    && this.Services.VmwareService.IsUpToDate(this.Session.UpgradeResponse.ResponseData.VmwareViewWin))
                {
                    this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
                    this.Services.VmwareService.LaunchVmwareResource(e.RequestData);
                }
                else
                {
                    this.InvokeInGuiThread(SetInstallingVmwareState);
                    this.Services.VmwareService.InstallOrUpdateLauncher(
                        this.Session.UpgradeResponse.ResponseData.VmwareViewWin);
                }
            }
        }

        /// <summary>
        /// Wires up the event handler for VMware launch success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareLaunchSuccess(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
        }

        /// <summary>
        /// Wires up the event handler for VMware launch progress event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareLaunchProgress(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchProgressState);
        }

        /// <summary>
        /// Wires up the event handler for VMware launch error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(SetLaunchErrorState);
        }

        /// <summary>
        /// Wires up the event handler for VMware installation success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareInstallationSuccess(object sender, EventArgs e)
        {
            // launch 
            if (m_currentRequest != null && m_currentRequest.GetType() == typeof(JsonProtocolLaunchRequest))
            {
                this.InvokeInGuiThread(SetLaunchingMainApplicationState);
                this.Services.VmwareService.LaunchVmwareResource((JsonProtocolLaunchRequest)m_currentRequest);
            }
            else
            {
                this.Logger.LogError(this, "Unknown request after VMware player is installed.");
                this.InvokeInGuiThread(this.SetLaunchErrorState);
            }
        }

        /// <summary>
        /// Wires up the event handler for VMware installation needs restart event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareInstallationNeedsRestart(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLauncherNeedsRestartState);
        }

        /// <summary>
        /// Wires up the event handler for VMware installation error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVmwareInstallationError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a Parallels RDP launch request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsRdpLaunchRequestReceived(
            object sender, DataRequestEventArgs<JsonParallelsRdpLaunchRequest> e)
        {
            this.InvokeInGuiThread(this.SetLaunchRequestReceivedState);
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            m_currentRequest = e.RequestData;

            if (this.Session.UpgradeResponse == null)
            {
                this.Services.DataRequestService.GetVersioningData();
            }
            else
            {
                // Check for the launcher & version, otherwise install or update as necessary.
                if (this.Services.ParallelsService.IsLauncherInstalled()
                    && this.Services.ParallelsService.IsUpToDate(this.Session.UpgradeResponse.ResponseData.ParallelsRdpWin))
                {
                    this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
                    this.Services.ParallelsService.LaunchParallelsResource(e.RequestData);
                }
                else
                {
                    this.InvokeInGuiThread(this.SetInstallingParallelsState);
                    this.Services.ParallelsService.InstallOrUpdateLauncher(
                        this.Session.UpgradeResponse.ResponseData.ParallelsRdpWin);
                }
            }
        }

        /// <summary>
        /// Wires up the event handler for parallels launch success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsLaunchSuccess(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
        }

        /// <summary>
        /// Wires up the event handler for parallels launch progress event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsLaunchProgress(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchProgressState);
        }

        /// <summary>
        /// Wires up the event handler for parallels launch error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(SetLaunchErrorState);
        }

        /// <summary>
        /// Wires up the event handler for Parallels installation success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsInstallationSuccess(object sender, EventArgs e)
        {
            // launch 
            if (m_currentRequest != null && m_currentRequest.GetType() == typeof(JsonParallelsRdpLaunchRequest))
            {
                this.InvokeInGuiThread(SetLaunchingMainApplicationState);
                this.Services.ParallelsService.LaunchParallelsResource((JsonParallelsRdpLaunchRequest)m_currentRequest);
            }
            else
            {
                this.Logger.LogError(this, "Unknown request after Parallels client is installed.");
                this.InvokeInGuiThread(this.SetLaunchErrorState);
            }
        }

        /// <summary>
        /// Wires up the event handler for Parallels installation needs restart event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsInstallationNeedsRestart(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLauncherNeedsRestartState);
        }

        /// <summary>
        /// Wires up the event handler for Parallels installation error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnParallelsInstallationError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a SCCM launch request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnSccmLaunchRequestReceived(object sender, DataRequestEventArgs<JsonSccmLaunchRequest> e)
        {
            this.Logger.LogInformation(this, "Sccm Launch request received and processed");
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(SetLaunchRequestReceivedState);
            await System.Threading.Tasks.Task.Delay(100);

            JsonSccmLaunchParameters launchParameters = e.RequestData.RequestBody.Parameters;

            this.Logger.LogInformation(this, "Initialising SCCM Com components");
            this.Services.SccmComService.InitialiseComService();
            this.Services.SccmComService.CheckApplicationInstalled(launchParameters, false);
        }

        /// <summary>
        /// Runs when a SCCM app needs to be installed, and does it.
        /// </summary>
        /// <param name="launchParameters">The app launch parameters.</param>
        private async void InstallSccmApplication(JsonSccmLaunchParameters launchParameters)
        {
            this.Logger.LogInformation(this, "Launching SCCM application installation");
            this.InvokeInGuiThread(this.SetPreparingSccmLaunchState);
            await System.Threading.Tasks.Task.Delay(100);
            try
            {
                // Launch the SCCM application
                this.Services.SccmComService.SccmInstallApplication(launchParameters);
            }
            catch (Exception e)
            {
                this.Logger.LogException(this, e);
                this.InvokeInGuiThread(this.SetLaunchErrorState);
            }
        }

        /// <summary>
        /// Wires up the event handler for citrix launch request
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnCitrixLaunchRequestReceived(object sender, DataRequestEventArgs<JsonCitrixLaunchRequest> e)
        {
            this.Logger.LogInformation(this, "Citrix Launch request received.");
            this.InvokeInGuiThread(this.SetLaunchRequestReceivedState);
            this.m_currentRequest = e.RequestData;

            // Find out if Citrix is installed
            if (isCitrixInstalled)
            {
                this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
                this.Services.CitrixService.LaunchCitrixResource(e.RequestData);
            }
            else
            {
                this.Logger.LogInformation(this, "No Citrix installed. can't launch Citrix resource");
            }

            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(this.SetLaunchRequestReceivedState);

            await System.Threading.Tasks.Task.Delay(100);

            // Parse the request to get necesary parameters
            JsonCitrixLaunchParameters launchParameters = null;
            string commandLine;
            bool hasError = false;

            try
            {
                launchParameters = e.RequestData.RequestBody.Parameters;
            }
            catch 
            {

            }

            // load Citrix data from cache
            if (!isCitrixInstalled)
            {  
                try
                {
                    m_citrixCommandLaunchLines = 
                        Utilities.Json.JsonSerializer.LoadCitrixData(out m_selfServiceLauncher);
                }
                catch
                {
                    launchParameters = null;
                }
            }

            if (launchParameters != null)
            {
                if ( launchParameters.LaunchMethod.Equals("launch"))
                {
                    bool foundKey = m_citrixCommandLaunchLines.TryGetValue(launchParameters.ServerHost + launchParameters.ResourceName, out commandLine);

                    if (foundKey)
                    {
                        string extraParams = string.IsNullOrEmpty(launchParameters.CmdLineParams)
                            ? string.Empty
                            : QuoteArgument(launchParameters.CmdLineParams);
                        string cmd = m_selfServiceLauncher + " " + commandLine + " " + extraParams;
                        this.Logger.LogInformation(this, "Citrix method 'launch' is launching: " + cmd);

                        // lauch Self Service
                        System.Diagnostics.Process sp = new System.Diagnostics.Process();
                        sp.StartInfo.FileName = m_selfServiceLauncher;
                        sp.StartInfo.Arguments = commandLine + " " + extraParams;

                        try
                        {
                            if (sp.Start())
                            {
                                sp.WaitForExit(2500);
                                this.Logger.LogInformation(this, "Process " + m_selfServiceLauncher + " exit with code " + sp.ExitCode);
                            }
                        }
                        catch (Exception ex)
                        {
                            this.Logger.LogError(this, "Error launching process " + m_selfServiceLauncher + ". Exception: " + ex.Message);
                        }
                    }
                    else
                    {
                        this.Logger.LogError(this, "Citrix launch error: Can't get Citrix Command Line Launch");
                    }
                }
                else if (launchParameters.LaunchMethod.Equals("qlaunch"))
                {
                    string qlaunchArgs = QuoteArgument(launchParameters.ResourceName) + " " +
                                         QuoteArgument(launchParameters.CmdLineParams);
                    string cmdLine = m_selfServiceLauncher + " -qlaunch " + qlaunchArgs;
                    this.Logger.LogInformation(this, "Citrix method 'qlaunch' is launching: " + cmdLine);

                    // lauch Self Service
                    System.Diagnostics.Process sp = new System.Diagnostics.Process();
                    sp.StartInfo.FileName = m_selfServiceLauncher;
                    sp.StartInfo.Arguments = " -qlaunch " + " " + qlaunchArgs;

                    try
                    {
                        if (sp.Start())
                        {
                            sp.WaitForExit();
                            this.Logger.LogInformation(this, "Process " + m_selfServiceLauncher + " exit with code " + sp.ExitCode);
                        }
                    }
                    catch (Exception ex)
                    {
                         this.Logger.LogError(this, "Error launching process " + m_selfServiceLauncher + ". Exception: " + ex.Message);
                    }
                }
                else
                {
                    this.Logger.LogError(this, "Unknown Citrix launch method: " + launchParameters.LaunchMethod);
                    hasError = true;
                }
            }
            else
            {
                hasError = true;
            }

            this.Logger.LogInformation(this, "Citrix Launch request processed.");

            if (!hasError)
            {
                this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
            }
            else
            {
                this.InvokeInGuiThread(this.SetLaunchErrorState);
            }
        }

        /// <summary>
        /// Quotes a value as a single command line argument, escaping quotes and backslashes.
        /// </summary>
        /// <param name="value">The argument value.</param>
        /// <returns>The quoted argument.</returns>
        private static string QuoteArgument(string value)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? string.Empty)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }

                sb.Append('\\', c == '"' ? (backslashes * 2) + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }

            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Wires up the event handler for citrix launch success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnCitrixLaunchSuccess(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
        }

        /// <summary>
        /// Wires up the event handler for citrix launch progress event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnCitrixLaunchProgress(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchProgressState);
        }

        /// <summary>
        /// Wires up the event handler for citrix launch error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnCitrixLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a local launch request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnLocalLaunchRequestReceived(object sender, DataRequestEventArgs<JsonLocalLaunchRequest> e)
        {
            this.Logger.LogInformation(this, "Local launch request received and processed");
            this.InvokeInGuiThread(this.SetLaunchingMainApplicationState);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestReceived);
            await System.Threading.Tasks.Task.Delay(100);
            this.m_localApplicationLauncher.ExecuteLaunchRequest(e.RequestData);
        }

        /// <summary>
        /// Wires up the event handler for application launch success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnApplicationLaunchSuccess(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
        }

        /// <summary>
        /// Wires up the event handler for application launch error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnApplicationLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a retrieve message request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnRetrieveMessageRequestReceived(
            object sender, DataRequestEventArgs<JsonRetrieveMessageRequest> e)
        {
            this.InvokeInGuiThread(this.SetRetrieveMessageRequestReceivedState);
            Logger.LogInformation(this, "Retrieve message request received.");
            m_messageDownloader.DownloadMessage(e.RequestData);
        }

        /// <summary>
        /// Wires up the event handler for message download success event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="message">The message downloaded.</param>
        private void OnMessageDownloadSuccess(object sender, string message)
        {
            this.Services.DataRequestService.ProcessRetrievedMessage(message);
        }

        /// <summary>
        /// Wires up the event handler for message download error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnMessageDownloadError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Runs when a validate request has been received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnValidateRequestReceived(object sender, DataRequestEventArgs<JsonValidateRequest> e)
        {
            this.Logger.LogInformation(this, "Validate request received and processed");

            if (e.InvalidateUpgradeResponse)
            {
                this.Logger.LogInformation(this, "Instition ID has changed. Invalidate cached upgrade response.");
                this.Session.UpgradeResponse = null;
            }

            this.InvokeInGuiThread(this.Mediator.AlertValidationRequestReceived);
            this.InvokeInGuiThread(this.SetValidationRequestReceivedState);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(this.SetValidatingSessionState);
            await System.Threading.Tasks.Task.Delay(100);
            this.m_sessionId = e.RequestData.RequestBody.Parameters.SessionId;
            this.m_returnUrl = e.RequestData.RequestBody.Parameters.ReturnUrl;
            this.m_baseUrl = e.RequestData.RequestBody.Parameters.BaseUrl;

            this.Logger.LogInformation(this, "Gathering Citrix client information");
            
            if (this.CitrixClientActive())
            {
                m_citrixAvailableResourcesDict = new Dictionary<string, string[]>();
                m_citrixCommandLaunchLines = new Dictionary<string, string>();
                m_citrixInfo.ReceiverInstalled = true;
                this.isCitrixInstalled = true;

                // Get general Citrix data
                m_selfServicePath = RegistryReader.ReadFromRegistry(RegistryConstants.CitrixRegistryRootDazzle, RegistryConstants.CitrixSelfServicePath);
                m_selfServiceVersion = RegistryReader.ReadFromRegistry(RegistryConstants.CitrixRegistryRootDazzle, RegistryConstants.CitrixVersion);
                m_selfServiceLauncher = RegistryReader.ReadFromRegistry(RegistryConstants.CitrixRegistryRootDazzle, RegistryConstants.CitrixSelfServiceLauncher);
                
                this.m_citrixInfo.ReceiverVersion = this.m_selfServiceVersion;

                this.Logger.LogInformation(this, "Citrix Receiver is installed at location " + m_selfServicePath + ". Version is: " + m_selfServiceVersion);

                // then gather information from Citrix Servers
                if (GetCitrixServers())
                {
                    WriteDownCitrixRegistryKeys();

                    try
                    {
                        GetCitrixData();
                    }
                    catch (Exception exp)
                    {
                        this.Logger.LogWarning(this, "Can't gather Citrix data, exception: " + exp.Message);
                        m_citrixAvailableResourcesDict = null;
                    }
                }
                else
                {
                    m_citrixAvailableResourcesDict = null;
                    this.Logger.LogInformation(this, "No login at any Citrix servers or no valid local configuration of any Citrix server found.");
                }
            }
         
            if (m_citrixAvailableResourcesDict != null)
            {
                // Save Citirx data to cache
                Utilities.Json.JsonSerializer.SaveCitrixData(m_citrixCommandLaunchLines, this.m_selfServiceLauncher);
            }

            this.m_citrixInfo.AvailableResources = m_citrixAvailableResourcesDict;

            this.Logger.LogInformation(this, "Finished gathering necessary Citrix data");

            // SCCM
            if (this.Services.SccmComService.SccmClientActive())
            {
                this.Services.SccmComService.QueryAvailableApplications();
            }
            else
            {
                this.ValidateSession(this.m_sessionId, this.m_returnUrl, this.m_baseUrl, null, m_citrixInfo);
            }
        }

        /// <summary>
        /// This is called when we have all the information about SCCM apps and Citrix. Lets do the validation
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="returnUrl">The validation return url.</param>
        /// <param name="sccmAvailableApps">SCCM apps</param>
        /// <param name="citrixInfo">Citrix info</param>
        private bool ValidateSession(string sessionId, string returnUrl, string baseUrl, List<string> sccmAvailableApps, JsonCitrixInfo citrixInfo)
        {
            // Send Base URL info to SessionValidationService.
            // To be able to get installers relative to the base url.
            if (string.IsNullOrEmpty(baseUrl))
            {
                baseUrl = returnUrl.Replace("/api/user-session/submit-validation", "");
                Logger.LogInformation(this, "There is no baseUrl in validation request. baseUrl assembled from returnUrl. baseUrl is: " + baseUrl);
            }
            else
            {
                Logger.LogInformation(this, "Found baseUrl in the validation request. baseUrl is: " + baseUrl);
            }

            try
            {
                Logger.LogInformation(this, "Writing baseUrl to the registry: " + baseUrl);
                IUpdaterContract wcf = serviceChannelFactory.CreateChannel();
                if (!wcf.SaveBaseUrl(baseUrl))
                {
                    Logger.LogWarning(this, "Failed to write base url to the registry.");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while writing base url to registry.", ex);
            }


            return this.Services.VerificationService.ValidateSession(sessionId, returnUrl, sccmAvailableApps, citrixInfo);
        }

        /// <summary>
        /// Wires up the event handler for available applications queried event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnAvailableApplicationsQueried(object sender, SccmAvailableAppsEventArgs e)
        {
            Logger.LogInformation(this, "Queried SCCM available apps, starting validation");
            ValidateSession(m_sessionId, m_returnUrl, m_baseUrl, e.AvailableApplications, m_citrixInfo);
        }

        /// <summary>
        /// Wires up the event handler for application installed checked event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnCheckApplicationInstalled(object sender, SccmAppInstallStatusEventArgs e)
        {
            if (e.ApplicationStatus.Equals(SccmAppInstallStatus.InitialNotInstalled))
            {   
                this.Logger.LogInformation(this, "SCCM client application is not installed - triggering installation");                
                InstallSccmApplication(e.LaunchParameters);
                return;
            }
            else
            {
                this.Logger.LogInformation(this, "SCCM client installation status checked");

                this.Logger.LogInformation(this, "Deinitialising SCCM Com components");
                this.Services.SccmComService.UninitialiseComService();
            }
            
            try
            {
                if (e.ApplicationStatus.Equals(SccmAppInstallStatus.Installed))
                {
                    this.InvokeInGuiThread(this.SetLaunchingSccmApplicationState);
                    await System.Threading.Tasks.Task.Delay(100);

                    // Launch the SCCM application
                    this.Logger.LogInformation(this, "Launching SCCM application : " + e.LaunchParameters.LaunchExecutable);
                    Utilities.Process.ProcessManager.StartProcess(e.LaunchParameters.LaunchExecutable);
                    this.InvokeInGuiThread(this.Mediator.AlertLaunchRequestProcessed);
                }
                else
                {
                    this.InvokeInGuiThread(this.SetLaunchErrorState);
                }
            }
            catch (Exception exception)
            {
                this.Logger.LogException(this, exception);
                this.InvokeInGuiThread(this.SetLaunchErrorState);
            }
        }

        /// <summary>
        /// Wires up the event handler for SCCM launch error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnSccmLaunchError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetLaunchErrorState);
        }

        /// <summary>
        /// Wires up the event handler for sccm gathering data error event.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnSccmGatheringDataError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetValidationErrorState);
        }

        /// <summary>
        /// Wires up the event handler for SCCM found application.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event argument.</param>
        private void OnSccmFoundApplication(object sender, GenericEventArgs<string> e)
        {
            this.InvokeInGuiThread<string>(this.SetSccmFoundApplication, e.Value);
        }

        /// <summary>
        /// Runs when the session has been validated.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The generic event arguments.</param>
        private async void OnSessionValidated(object sender, SessionValidationEventArgs args)
        {
            this.InvokeInGuiThread(this.SetSessionValidatedState);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(this.SetSendingValidationDataState);
            await System.Threading.Tasks.Task.Delay(100);
            this.Services.DataRequestService.SendValidationData(args.ValidationUri, args.ValidationData);
        }

        /// <summary>
        /// Runs when the validation data has been sent.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private async void OnDataSent(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetValidationDataSentState);
            await System.Threading.Tasks.Task.Delay(100);
            this.InvokeInGuiThread(this.Mediator.AlertValidationRequestProcessed);
        }

        /// <summary>
        /// Runs when a validation error occurs.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnValidationError(object sender, SessionValidationEventArgs e)
        {
            this.InvokeInGuiThread(this.SetValidationErrorState);
            
            // Send validation failure to ValidationFailureUrl
            if (e.ValidationUri != null)
            {
                this.Services.DataRequestService.SendValidationData(e.ValidationUri, e.ValidationData);
            }
        }

        /// <summary>
        /// Runs when a data request error occurs.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnDataRequestError(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetDataRequestErrorState);
        }

        /// <summary>
        /// Runs when an unknown message format is received.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnUnknownMessageFormatReceived(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.Mediator.AlertUpdateApplication);
            this.InvokeInGuiThread(this.SetManualUpdateState);
        }

        /// <summary>
        /// Runs when versioning data is acquired.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnVersioningDataAquired(object sender, Core.Common.CommonTypes.Versioning.VersioningDataAquiredEventArgs e)
        {
            if (e.Status == Core.Common.CommonTypes.Versioning.VersioningDataAquiredStatus.Success)
            {
                this.Logger.LogInformation(this, "Saving versioning request in the session.");
                this.Session.UpgradeResponse = e.VersioningData;

                if (m_launchRequest != null &&
                    m_launchRequest.RequestBody.ApplicationType.Equals(JsonLaunchRequestTypes.CloudpagingLaunch))
                {
                    this.Services.LauncherService.InstallLauncher(this.Session.UpgradeResponse.ResponseData.Cloudpaging);
                }
                else if (m_currentRequest != null && m_currentRequest.GetType() == typeof(JsonProtocolLaunchRequest))
                {
                    this.Services.VmwareService.InstallOrUpdateLauncher(
                        this.Session.UpgradeResponse.ResponseData.VmwareViewWin);
                }
                else if (m_currentRequest != null && m_currentRequest.GetType() == typeof(JsonParallelsRdpLaunchRequest))
                {
                    this.Services.ParallelsService.InstallOrUpdateLauncher(
                        this.Session.UpgradeResponse.ResponseData.ParallelsRdpWin);
                }
                else
                {
                    this.Logger.LogError(this, "Unknown launch request type.");
                    this.InvokeInGuiThread(this.SetLaunchErrorState);
                }
            }
            else
            {
                this.InvokeInGuiThread(this.SetDataRequestErrorState);
            }
        }

        /// <summary>
        /// Runs when a data request warning occurs.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The generic event arguments.</param>
        private void OnDataRequestWarning(object sender, EventArgs e)
        {
            this.InvokeInGuiThread(this.SetDataRequestErrorState);
        }

        /// <summary>
        /// Returns true if user want to wait Citrix authorization, false otherwise. 
        /// </summary>
        /// <returns></returns>
        private bool WaitForCitrixAuth()
        {
            try
            {
                string waitForCitrixAuth = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot,
                    RegistryConstants.CitrixWaitForCitrixAuth);

                if (!string.IsNullOrEmpty(waitForCitrixAuth))
                {
                    waitForCitrixAuth = waitForCitrixAuth.ToLower();

                    if (waitForCitrixAuth.Equals("0"))
                    {
                        Logger.LogInformation(this, "Wait for Citrix authorization is disabled in S2 registry.");
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogWarning(this, "WaitForCitrixAuth value from S2 registry can not be read. Presuming WaitForCitrixAuth=true (1). Exception message: " + exception.Message);
            }

            return true;
        }

        /// <summary>
        /// Returns true if Citrix is installed and user wants to check for installed Citirix servers, false otherwise. 
        /// </summary>
        /// <returns></returns>
        private bool CitrixClientActive()
        {
            string isCitrixOff = null;
            try
            {
                isCitrixOff = RegistryReader.ReadFromRegistry(
                    RegistryConstants.ElmerixRegistryRoot, RegistryConstants.IgnoreCitrix);

                if (!string.IsNullOrEmpty(isCitrixOff))
                {
                    isCitrixOff = isCitrixOff.ToLower();
                    if (isCitrixOff.Equals("1"))
                    {
                        Logger.LogInformation(this, "Citrix apps validation disabled in registry.");
                        return false;
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogWarning(this, "Ignore Citrix value from S2 registry can not be read. Presuming IgnoreCitrix=false. Exception message: " + exception.Message);
            }

            string ss = null;
            try
            {
                ss = RegistryReader.ReadFromRegistry(RegistryConstants.CitrixRegistryRootDazzle,
                                        RegistryConstants.CitrixVersion);
            }
            catch (Exception exception)
            {
                Logger.LogWarning(this, "Citrix registry can not be read. Error: " + exception.Message);
            }

            if (ss == null)
            {
                this.Logger.LogInformation(this, "Citrix Receiver is not installed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns how long user wants to wait for Citrix resources refresh
        /// </summary>
        /// <returns></returns>
        private int CitrixAppRefreshTimeout()
        {
            int wait = -1;
            try
            {
                if (!Int32.TryParse(RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot,
                    RegistryConstants.CitrixAppRefreshTimeout), out wait))
                {
                    wait = 30;
                }
            }
            catch (Exception exception)
            {
                this.Logger.LogWarning(this, "Citrix App refresh timeout exception, default will be set. Exception: " + exception.Message);
            }

            if (wait < 0)
            {
                wait = 30;
            }

            this.Logger.LogInformation(this, "Citrix App refresh timeout is: " + wait);
            return wait;
        }

        /// <summary>
        /// Check that we have running instance of Citrix process only for current user
        /// not for Administrator's accounts
        /// </summary>
        /// <returns></returns>
        private bool CurrentUserSelfServiceInstances()
        {
            try
            {
                // get current user
                string selfServiceUserName = null;
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
                selfServiceUserName = wi.Name;

                // now gather all instances
                using System.Management.ManagementObjectSearcher mos = new System.Management.ManagementObjectSearcher("Select * from Win32_Process where Name='SelfService.exe'");
                using System.Management.ManagementObjectCollection col = mos.Get();

                if (col.Count == 0)
                {
                    return false;
                }

                foreach (System.Management.ManagementObject mo in col)
                {
                    int ProcessId = Convert.ToInt32(mo["ProcessId"]);

                    using System.Diagnostics.Process p = System.Diagnostics.Process.GetProcessById(ProcessId);

                    object[] argList = new object[2];
                    mo.InvokeMethod("GetOwner", argList);
                    string userName = (string) argList[0];
                    string userDomain = (string)argList[1];

                    if (string.IsNullOrEmpty(userDomain) == false)
                    {
                        userName = string.Format("{0}\\{1}", userDomain, userName);
                    }

                    if (string.CompareOrdinal(userName, selfServiceUserName) == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception exception)
            {
                this.Logger.LogWarning(this, "Can't get list of SelfService proccesses: " + exception.Message);
            }

            return false;
        }

        /// <summary>
        /// Find out what Citirx resuorces are available to this user at the moment and cache it.
        /// </summary>
        private void GetCitrixData()
        {
            string strXml = "";

            int refreshTimer = CitrixAppRefreshTimeout();

            // display the state
            this.InvokeInGuiThread(this.SetCitrixReadingInformationState);

            // Run SelfService, report errors to log
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            sw.Start();

            this.Logger.LogInformation(this, "Starting " + m_selfServiceLauncher);
            bool citrixLaunched = false;
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = this.m_selfServiceLauncher;
            p.StartInfo.Arguments = "-init -poll -exit";

            try
            {
                if (p.Start())
                {
                    this.Logger.LogInformation(this, "Process " + this.m_selfServiceLauncher + " started.");
                    citrixLaunched = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(this, "Error launching prrocess " + this.m_selfServiceLauncher + ". Exception: " + ex.Message);
            }

            if (citrixLaunched)
            {
                bool processEnd = false;
                sw.Start();

                while (processEnd == false)
                {
                    p.Refresh();
                    if (CurrentUserSelfServiceInstances() == false)
                    {
                        this.Logger.LogInformation(this, "Detected exit of SelfService process");
                        processEnd = true;
                    }

                    if (sw.ElapsedMilliseconds > refreshTimer * 1000)
                    {
                        this.Logger.LogInformation(this, "Timeout waiting for SelfService process to exit");
                        processEnd = true;
                    }
                }

                // Get latest files from local cache
                string CacheDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\Citrix\\SelfService";
                this.Logger.LogInformation(this, "Getting local Citrix cache files from  "  + CacheDirectory);

                foreach (KeyValuePair<string, CitrixServersIDStruct> ent in m_citrixServersWeCareAboutDict)
                {
                    string localCache = System.IO.Path.Combine(CacheDirectory, ent.Value.serverID + "_Cache.xml");
                    this.Logger.LogInformation(this, "local Citrix cache: " + localCache);

                    bool Error = false;
                    bool saveXMLfileOK = false;
                    string ErrorStr = "";
                    strXml = "";

                    for (int i = 0; i < 20; i++)
                    {
                        Error = false;
                        try
                        {
                            strXml = System.IO.File.ReadAllText(localCache);
                            saveXMLfileOK = true;
                        }
                        catch (Exception ex)
                        {
                            Error = true;
                            System.Threading.Thread.Sleep(100);
                            ErrorStr = ex.Message;
                        }

                        if (saveXMLfileOK)
                        {
                            break;
                        }
                    }

                    if (Error)
                    {
                        Logger.LogWarning(this, "Opening Citrix XML file exception:" + ErrorStr);
                    }

                    if (strXml.Equals("") == false)
                    {
                        this.Logger.LogInformation(this, "Parsing Citrix XML file");

                        List<string> resIDList = new List<string>();
                        System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();

                        Error = false;

                        try
                        {
                            xDoc.LoadXml(strXml);
                        }
                        catch (Exception exception)
                        {
                            Logger.LogError(this, "Loading Citrix XML file exception:" + exception.Message);
                            Error = true;
                        }

                        if (!Error)
                        {
                            System.Xml.XmlNodeList xmlNLresource = xDoc.SelectNodes("resources/resource");

                            foreach (System.Xml.XmlNode resNode in xmlNLresource)
                            {
                                string name, CommandLineLaunch;

                                name = "";
                                CommandLineLaunch = "";

                                try
                                {
                                    name = resNode.SelectSingleNode("FriendlyName").InnerText;
                                    CommandLineLaunch = resNode.SelectSingleNode("LaunchCommandLine").InnerText;
                                }
                                catch (Exception ex)
                                {
                                    Logger.LogError(this, "XML parse error. No Citirix resource found: " + ex.Message);
                                }

                                if (name.Length > 0 && CommandLineLaunch.Length > 0)
                                {
                                    resIDList.Add(name);
                                    m_citrixCommandLaunchLines[ent.Key + name] = CommandLineLaunch;
                                }
                            }

                            if (resIDList.Count > 0)
                            {
                              m_citrixAvailableResourcesDict.Add(ent.Key, resIDList.ToArray());
                            }
                            else
                            {
                                this.Logger.LogError(this, "XML parse error. Not a sinlge resource in all XML nodes found. Number of nodes: " + xmlNLresource.Count);
                            }
                        }
                    }
                }

                if (m_citrixAvailableResourcesDict.Count == 0)
                {
                    this.Logger.LogWarning(this, "Citrix XML Parsed. No Citrix resource available!");
                }
            }
        }

        /// <summary>
        /// Kill all AuthManSvr.exe processes. Maybe some of them are from previous broken Citrix run.
        /// </summary>
        private void KillAuthManSvr()
        {
            this.Logger.LogInformation(this, "Shutting down all AuthManSvr processes.");
            bool serviceCallResult = false;

            try
            {
                IUpdaterContract wcf = this.serviceChannelFactory.CreateChannel();
                serviceCallResult = wcf.KillAllAuthManSvr();
            }
            catch (Exception ex)
            {
                this.Logger.LogError(this, "Please make sure you've instaled the latest version of JallaTiaService. Error communictaing with service: " + ex.Message);
            }

            if (serviceCallResult)
            {
                this.Logger.LogInformation(this, "Shutting down all AuthManSvr processes successfully.");
            }
            else
            {
                this.Logger.LogWarning(this, "Error killing all AuthManSvr processes");
            }
        }

        /// <summary>
        /// Writes Citrix registry settings.
        /// </summary>
        private void WriteDownCitrixRegistryKeys()
        {
            this.Logger.LogInformation(this, "Writting Citrix registry...");
            bool serviceCallResult = false;

            try
            {
                IUpdaterContract wcf = this.serviceChannelFactory.CreateChannel();
                serviceCallResult = wcf.SetUpCitrixRegistry();
            }
            catch (Exception ex)
            {
                this.Logger.LogError(this, "Please make sure you've instaled the latest version of JallaTiaService. Error communictaing with service: " + ex.Message);
            }

            if (serviceCallResult)
            {
                this.Logger.LogInformation(this, "Citrix registry data written successfully.");
            }
            else
            {
                this.Logger.LogWarning(this, "Error writting Citrix registry data");
            }
        }

        /// <summary>
        /// Return true if there are Citirx servers we know about and care about.
        /// The ones without SessionProxyURI etc are not.
        /// </summary>
        /// <returns></returns>
        private bool GetCitrixServers()
        {
            bool success = false;
            m_citrixServersWeCareAboutDict = new Dictionary<string, CitrixServersIDStruct>();

            try
            {
                string[] allCitrixServers = RegistryReader.GetAllCurrentUserSubkeys(RegistryConstants.CitrixAllServers);
                GetCitrixServersWeCareAbout(allCitrixServers);

                this.Logger.LogInformation(this, "Number of valid Citrix sites configured: " + m_citrixServersWeCareAboutDict.Count);

                foreach (KeyValuePair<string, CitrixServersIDStruct> ent in m_citrixServersWeCareAboutDict)
                {
                    success = true;
                    this.Logger.LogInformation(this, "   Citrix site: " + ent.Key);
                }
            }
            catch (Exception exception)
            {
                this.Logger.LogWarning(this, "Error gathering available Citrix servers: " + exception.Message);
            }

            return success;
        }

        /// <summary>
        /// Copies host/GUID Citrix information only for those that haev valid and live SessionProxyURI,
        /// ResourceURI and TokenServiceURI for latest logged in server.
        /// </summary>
        /// <param name="allCitrixServers"></param>
        private void GetCitrixServersWeCareAbout(string[] allCitrixServers)
        {            
            foreach (string citrixServer in allCitrixServers)
            {
                string SessionProxyURI = RegistryReader.ReadFromRegistry(
                    RegistryConstants.CitrixAllServers + "\\" + citrixServer, RegistryConstants.CitrixServerSessionUrl);

                string ResourceURI = RegistryReader.ReadFromRegistry(
                    RegistryConstants.CitrixAllServers + "\\" + citrixServer, RegistryConstants.CitrixServerResourcesUrl);

                string TokenServiceURI = RegistryReader.ReadFromRegistry(
                    RegistryConstants.CitrixAllServers + "\\" + citrixServer, RegistryConstants.CitrixServerTokenServiceUrl);

                string TokenValidationUri = RegistryReader.ReadFromRegistry(
                    RegistryConstants.CitrixAllServers + "\\" + citrixServer, RegistryConstants.CitrixServerTokenValidationUrl);

                string LastRefreshTime = RegistryReader.ReadFromRegistry(
                    RegistryConstants.CitrixAllServers + "\\" + citrixServer, RegistryConstants.CitrixServerLastRefreshTime);

                if (SessionProxyURI != null && ResourceURI != null && TokenServiceURI != null && TokenValidationUri != null)
                {
                    Uri uri = new Uri(SessionProxyURI);

                    string host = uri.Host;
                    if (m_citrixServersWeCareAboutDict.ContainsKey(host) == true)
                    {
                        DateTime.TryParse(m_citrixServersWeCareAboutDict[host].lastRefreshTime, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime lastRefreshTimeOld);
                        DateTime.TryParse(LastRefreshTime, System.Globalization.CultureInfo.CurrentCulture, System.Globalization.DateTimeStyles.None, out DateTime lastRefreshTimeNew);

                        if (lastRefreshTimeNew > lastRefreshTimeOld)
                        {
                            CitrixServersIDStruct newCS = new CitrixServersIDStruct();

                            newCS.serverID = citrixServer;
                            newCS.lastRefreshTime = LastRefreshTime;

                            m_citrixServersWeCareAboutDict[host] = newCS;
                        }
                    }
                    else
                    {
                        CitrixServersIDStruct cs = new CitrixServersIDStruct();

                        cs.serverID = citrixServer;
                        cs.lastRefreshTime = LastRefreshTime;

                        m_citrixServersWeCareAboutDict.Add(host, cs);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the state as update launcher state
        /// </summary>
        private void SetLauncherUpdatedState()
        {
            this.ProgressValue = 20;
            this.AdditionalInformationText = string.Empty;
            this.ValidationStatusText = this.Session.Language.GatheringDeviceInfo;
        }

        /// <summary>
        /// Sets the state as retrieve message request received.
        /// </summary>
        private void SetRetrieveMessageRequestReceivedState()
        {
            this.SetLaunchRequestReceivedState();
            this.ValidationStatusText = this.Session.Language.RetrieveMessageRequestReceived;
            this.Mediator.AlertLaunchRequestReceived();
        }

        /// <summary>
        /// Sets the state as launch request received.
        /// </summary>
        private void SetLaunchRequestReceivedState()
        {
            this.ProgressValue = 0;
            this.MainStateText = this.Session.Language.LaunchingApplicationMainState;
            this.ValidationStatusText = this.Session.Language.LaunchRequestReceived;
        }

        /// <summary>
        /// Sets the state as installing launcher.
        /// </summary>
        private void SetInstallingLauncherState()
        {
            this.ProgressValue = 10;
            this.AdditionalInformationText = this.Session.Language.LaunchBePatient;
            this.ValidationStatusText = this.Session.Language.LauncherInstallation;
        }

        /// <summary>
        /// Sets the state as installing VMware.
        /// </summary>
        private void SetInstallingVmwareState()
        {
            this.ProgressValue = 10;
            this.AdditionalInformationText = this.Session.Language.LaunchBePatient;
            this.ValidationStatusText = this.Session.Language.InitializationVmwareInstalling;
        }

        /// <summary>
        /// Sets the state as installing Parallels.
        /// </summary>
        private void SetInstallingParallelsState()
        {
            this.ProgressValue = 10;
            this.AdditionalInformationText = this.Session.Language.LaunchBePatient;
            this.ValidationStatusText = this.Session.Language.InitializationParallelsInstalling;
        }

        /// <summary>
        /// Sets the state as launcher needs restart.
        /// </summary>
        private void SetLauncherNeedsRestartState()
        {
            this.ProgressValue = 100;
            this.AdditionalInformationText = this.Session.Language.RestartRequiredOnLaunchAdditionalInformation;
            this.ValidationStatusText = this.Session.Language.RestartRequired;
            this.IsRestartWindowsButtonVisible = true;
            this.IsUpdateButtonVisible = false;
            this.IsProgressBarVisible = false;
            this.RestartWindowsButtonText = this.Session.Language.RestartWindowsButton;
        }
        
        /// <summary>
        /// Sets the state as gathering device information.
        /// </summary>
        private void SetGatheringDeviceInfoState()
        {
            this.ProgressValue = 20;
            this.AdditionalInformationText = string.Empty;
            this.ValidationStatusText = this.Session.Language.GatheringDeviceInfo;
        }

        /// <summary>
        /// Sets the state as preparing SCCM launch.
        /// </summary>
        private void SetPreparingSccmLaunchState()
        {
            this.ProgressValue = 20;
            this.ValidationStatusText = this.Session.Language.PreparingSccmLaunch;
        }

        /// <summary>
        /// Sets the state as device information gathered.
        /// </summary>
        private void SetDeviceInfoGatheredState()
        {
            this.ProgressValue = 30;
            this.ValidationStatusText = this.Session.Language.DeviceInfoGathered;
        }

        /// <summary>
        /// Sets the state as launching dependency.
        /// </summary>
        private void SetLaunchingDependenciesState()
        {
            this.ProgressValue = 40;
            this.ValidationStatusText = this.Session.Language.LaunchingDependency;
        }

        /// <summary>
        /// Sets the state as downloading token file.
        /// </summary>
        private void SetDownloadingTokenFileState()
        {
            this.ProgressValue = 70;
            this.ValidationStatusText = this.Session.Language.ExecutingLaunchRequest;
        }

        /// <summary>
        /// Sets the state as token file downloaded.
        /// </summary>
        private void SetTokenFileDownloadedState()
        {
            this.ProgressValue = 80;
            this.ValidationStatusText = this.Session.Language.TokenFileDownloaded;
        }

        /// <summary>
        /// Sets the state as launching SCCM application.
        /// </summary>
        private void SetLaunchingSccmApplicationState()
        {
            this.ProgressValue = 80;
            this.ValidationStatusText = this.Session.Language.LaunchingApplication;
        }

        /// <summary>
        /// Sets the state as launching main application.
        /// </summary>
        private void SetLaunchingMainApplicationState()
        {
            this.ProgressValue = 90;
            this.ValidationStatusText = this.Session.Language.LaunchingApplication;
        }

        /// <summary>
        /// Sets the state as launch error.
        /// </summary>
        private void SetLaunchErrorState()
        {
            this.ProgressValue = 100;
            this.MainStateText = this.Session.Language.LaunchErrorMainState;
            this.AdditionalInformationText = this.Session.Language.LaunchAdditionalInformation;
            this.ContactSupportText = this.Session.Language.ContactSupportRequired;
            this.ValidationStatusText = this.Session.Language.LaunchError;
            this.IsCloseButtonVisible = true;
            this.IsUpdateButtonVisible = false;
            this.IsProgressBarVisible = false;
            this.IsRestartWindowsButtonVisible = false;
            this.CloseButtonText = this.Session.Language.CloseButton;
        }

        /// <summary>
        /// Sets the state as waiting for citrix
        /// </summary>
        private void SetCitrixWaitingState()
        {
            this.ValidationStatusText = Session.Language.SetCitrixWaitingState;
        }

        /// <summary>
        /// Sets the state as reading information from citrix
        /// </summary>
        private void SetCitrixReadingInformationState()
        {
            this.ValidationStatusText = Session.Language.ReadingInfoFromCitrix;
        }

        /// <summary>
        /// Sets the state as validation request received.
        /// </summary>
        private void SetValidationRequestReceivedState()
        {
            this.MainStateText = this.Session.Language.ValidatingSessionMainState;
            this.ProgressValue = 0;
            this.ValidationStatusText = this.Session.Language.ValidationRequestReceived;
        }

        /// <summary>
        /// Sets the state as validating session.
        /// </summary>
        private void SetValidatingSessionState()
        {
            this.ProgressValue = 20;
            this.ValidationStatusText = this.Session.Language.ValidatingSession;
        }

        /// <summary>
        /// Sets the state as session validated.
        /// </summary>
        private void SetSessionValidatedState()
        {
            this.ProgressValue = 50;
            this.ValidationStatusText = this.Session.Language.SessionValidated;
        }

        /// <summary>
        /// Sets the state as sending validation data.
        /// </summary>
        private void SetSendingValidationDataState()
        {
            this.ProgressValue = 70;
            this.ValidationStatusText = this.Session.Language.SendingValidationData;
        }

        /// <summary>
        /// Sets the state as validation data sent.
        /// </summary>
        private void SetValidationDataSentState()
        {
            this.ProgressValue = 100;
            this.ValidationStatusText = this.Session.Language.ValidationDataSent;
        }

        /// <summary>
        /// Sets the state as validation error.
        /// </summary>
        private void SetValidationErrorState()
        {
            this.ProgressValue = 100;
            this.ValidationStatusText = this.Session.Language.ValidationError;
            this.MainStateText = this.Session.Language.ValidationErrorMainState;
            this.AdditionalInformationText = this.Session.Language.ValidationAdditionalInformation;
            this.ContactSupportText = this.Session.Language.ContactSupportRequired;
            this.IsCloseButtonVisible = true;
            this.IsUpdateButtonVisible = false;
            this.IsProgressBarVisible = false;
            this.IsRestartWindowsButtonVisible = false;
            this.CloseButtonText = this.Session.Language.CloseButton;
        }

        private void SetSccmFoundApplication(String param)
        {
            this.ValidationStatusText = param;
        }

        /// <summary>
        /// Sets the state as data request error.
        /// </summary>
        private void SetDataRequestErrorState()
        {
            this.ProgressValue = 100;
            this.AdditionalInformationText = string.Empty;
            this.ValidationStatusText = this.Session.Language.DataRequestError;
            this.AdditionalInformationText = this.Session.Language.LaunchAdditionalInformation;
            this.ContactSupportText = this.Session.Language.ContactSupportRequired;
            this.IsCloseButtonVisible = true;
            this.IsUpdateButtonVisible = false;
            this.IsProgressBarVisible = false;
            this.IsRestartWindowsButtonVisible = false;
            this.CloseButtonText = this.Session.Language.CloseButton;
        }

        /// <summary>
        /// Sets the state as manual update.
        /// </summary>
        private void SetManualUpdateState()
        {
            this.MainStateText = this.Session.Language.UpdateRequired;
            this.AdditionalInformationText = this.Session.Language.UpdateNowRequest;
            this.ValidationStatusText = this.Session.Language.ContactSupportRequired;
            this.IsCloseButtonVisible = false;
            this.IsUpdateButtonVisible = true;
            this.IsProgressBarVisible = false;
            this.IsRestartWindowsButtonVisible = false;
            this.LaterButtonText = Session.Language.LaterButton;
            this.UpdateButtonText = this.Session.Language.UpdateNowButton;
        }

        /// <summary>
        /// Sets the state as VMware retreiving message.
        /// </summary>
        private void SetVmwareRetrievingMessageState()
        {
            this.ProgressValue = 20;
            this.ValidationStatusText = this.Session.Language.LaunchVmwarePreparingLaunch;
        }

        /// <summary>
        /// Sets the state as launch in progress.
        /// </summary>
        private void SetLaunchProgressState()
        {
            int placeToSpare = this.ProgressValue;
            int allowedRange = 100 - placeToSpare;
            int addToProgress = allowedRange / 3;
            this.ProgressValue = placeToSpare + addToProgress;
            this.ValidationStatusText = this.Session.Language.LaunchingApplication;
        }

        #endregion

        #region Fields

        /// <summary>
        /// Progress bar value.
        /// </summary>
        public static readonly DependencyProperty ProgressValueProperty =
            DependencyProperty.Register("ProgressValue", typeof(int), typeof(ValidationViewController));

        /// <summary>
        /// Validation status text.
        /// </summary>
        public static readonly DependencyProperty ValidationStatusTextProperty =
            DependencyProperty.Register("ValidationStatusText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Close button visibility.
        /// </summary>
        public static readonly DependencyProperty IsCloseButtonVisibleProperty =
            DependencyProperty.Register("IsCloseButtonVisible", typeof(bool), typeof(ValidationViewController));

        /// <summary>
        /// Restart windows button visibility.
        /// </summary>
        public static readonly DependencyProperty IsRestartWindowsButtonVisibleProperty =
            DependencyProperty.Register("IsRestartWindowsButtonVisible", typeof(bool), typeof(ValidationViewController));

        /// <summary>
        /// Update button visibility.
        /// </summary>
        public static readonly DependencyProperty IsUpdateButtonVisibleProperty =
            DependencyProperty.Register("IsUpdateButtonVisible", typeof(bool), typeof(ValidationViewController));

        /// <summary>
        /// Progress bar visibility.
        /// </summary>
        public static readonly DependencyProperty IsProgressBarVisibleProperty =
            DependencyProperty.Register("IsProgressBarVisible", typeof(bool), typeof(ValidationViewController));

        /// <summary>
        /// Later button text.
        /// </summary>
        public static readonly DependencyProperty LaterButtonTextProperty =
            DependencyProperty.Register("LaterButtonText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Update button text.
        /// </summary>
        public static readonly DependencyProperty UpdateButtonTextProperty =
            DependencyProperty.Register("UpdateButtonText", typeof(string), typeof(ValidationViewController));
        
        /// <summary>
        /// Close button text.
        /// </summary>
        public static readonly DependencyProperty CloseButtonTextProperty =
            DependencyProperty.Register("CloseButtonText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Restart windows button text.
        /// </summary>
        public static readonly DependencyProperty RestartWindowsButtonTextProperty =
            DependencyProperty.Register("RestartWindowsButtonText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Update main state text.
        /// </summary>
        public static readonly DependencyProperty MainStateTextProperty =
            DependencyProperty.Register("MainStateText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Additional information text.
        /// </summary>
        public static readonly DependencyProperty AdditionalInformationTextProperty =
            DependencyProperty.Register("AdditionalInformationText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Contact support info text.
        /// </summary>
        public static readonly DependencyProperty ContactSupportTextProperty =
            DependencyProperty.Register("ContactSupportText", typeof(string), typeof(ValidationViewController));

        /// <summary>
        /// Channel factory for the updater service.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private ChannelFactory<IUpdaterContract> serviceChannelFactory;

        /// <summary>
        /// Local application launcher
        /// </summary>
        private Utilities.LocalApplicationLauncher.LocalApplicationLauncher m_localApplicationLauncher;

        /// <summary>
        /// Message downloader.
        /// </summary>
        private Utilities.MessageDownloader.MessageDownloader m_messageDownloader;

        /// <summary>
        /// Current request
        /// </summary>
        private JsonIncomingRequest m_currentRequest;

        #endregion

        private struct CitrixServersIDStruct
        {
            public string serverID;
            public string lastRefreshTime;
        }
    }
}
