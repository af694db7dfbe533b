/*
 * Checks whether the client is installed and meets a minimum version by reading installer data
 * from the registry, downloads a setup file when it does not, and passes that file to a local
 * service over a named pipe to install. InstallOrUpdateLauncher and LaunchVmwareResource both
 * return at once and do their work on a thread-pool task, reporting results only through the
 * public events raised by AlertSimpleEvent. GetVmwareVersion feeds both IsLauncherInstalled and
 * CheckVmwareStatus, so an empty registry result means "not installed" in every path. The pipe
 * channel factory is built once in the constructor and reused for every install.
 */
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using Utilities.Http;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace BrataNo.Core.Services
{
    public class VmwareService : IVmwareService
    {
        protected ConfigurationBuilder Configuration { get; private set; }
        protected ILogger Logger { get; private set; }
        /// <summary>
        /// Each event is raised with EventArgs.Empty and this as sender, and handlers run on the
        /// background task's thread, not the caller's.
        /// </summary>
        public event EventHandler VmwareInstallingOrUpdating;
        public event EventHandler VmwareInstallationSuccess;
        public event EventHandler VmwareInstallationError;
        public event EventHandler VmwareInstallationNeedsRestart;
        public event EventHandler VmwareInstallationProgress;
        public event EventHandler VmwareLaunchSuccess;
        public event EventHandler VmwareLaunchError;
        public event EventHandler VmwareLaunchProgress;
        private const string DefaultInstallationFileName = "VMwareClient.exe";
        /// <summary>
        /// Built once by GetServiceChannelFactory, and a fresh channel is created from it for each
        /// install attempt.
        /// </summary>
        private System.ServiceModel.ChannelFactory<IUpdaterContract> serviceChannelFactory;
        private HubHttpClient m_hubClient;

        public VmwareService(ConfigurationBuilder configuration, ILogger logger) : base()
        {
            Configuration = configuration;
            Logger = logger;
            serviceChannelFactory = GetServiceChannelFactory();
            m_hubClient = new HubHttpClient(configuration, logger);
        }

        public bool IsLauncherInstalled()
        {
            // Any non-empty registry version string counts as installed, and its format is not
            // checked here.
            string s = GetVmwareVersion();
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool IsUpToDate(JsonUpgradeAppData versioningData)
        {
            // vmwareData is only read once a version is found, so a missing install returns
            // NotInstalled without touching it; NotInstalled and NeedsUpdate both give false.
            var depStatus = CheckVmwareStatus(versioningData);
            if (depStatus == VmwareInstallationStatus.UpToDate)
            {
                return true;
            }

            return false;
        }

        public void InstallOrUpdateLauncher(JsonUpgradeAppData vmwareData)
        {
            // Fire-and-forget: the method returns before any check runs, and each path ends in a
            // Success, NeedsRestart or Error event, with exceptions from download, version parsing
            // or the pipe call caught at the bottom.
            Task.Run(() =>
            {
                try
                {
                    Logger.LogInformation(this, "Started installing or updating VMware client.");
                    if (vmwareData == null)
                    {
                        Logger.LogError(this, "Versioning data for VMware client is corrupted.");
                        AlertSimpleEvent(VmwareInstallationError);
                        return;
                    }

                    var depStatus = CheckVmwareStatus(vmwareData);
                    if (depStatus == VmwareInstallationStatus.UpToDate)
                    {
                        Logger.LogInformation(this, "VMware installation is present and is up to date. No action needs to be taken.");
                        AlertSimpleEvent(VmwareInstallationSuccess);
                        return;
                    }
                    else
                    {
                        Logger.LogInformation(this, "Starting installing or updating procedure. Installation status is: " + Enum.GetName(typeof(VmwareInstallationStatus), depStatus));
                        // Progress is raised three times on this path: before the download, after
                        // the download and after the install call returns.
                        AlertSimpleEvent(VmwareInstallingOrUpdating);
                        AlertSimpleEvent(VmwareInstallationProgress);

                        string fileName = DownloadInstallationFile(vmwareData);
                        if (string.IsNullOrEmpty(fileName))
                        {
                            Logger.LogError(this, "Failed to download installation file.");
                            AlertSimpleEvent(VmwareInstallationError);
                            return;
                        }

                        AlertSimpleEvent(VmwareInstallationProgress);
                        int retval = -1;
                        // The call below blocks until the service replies or the binding's
                        // 15-minute timeouts expire, and a timeout or missing service throws into
                        // the catch.
                        var serviceChannel = serviceChannelFactory.CreateChannel();
                        Logger.LogInformation(this, "Starting installation of VMware client.");
                        retval = serviceChannel.InstallVmware(fileName);
                        Logger.LogInformation(this, $"VMware installation completed. Status is: {retval}");
                        AlertSimpleEvent(VmwareInstallationProgress);

                        // Return codes are read as 0 for success, any positive value for restart
                        // required and any negative value for failure; for example 1 gives
                        // NeedsRestart and -1 gives Error.
                        if (retval == 0)
                        {
                            Logger.LogInformation(this, "VMware installation was successful.");
                            AlertSimpleEvent(VmwareInstallationSuccess);
                        }
                        else if (retval > 0)
                        {
                            Logger.LogWarning(this, "In order to complete the installation of VMware computer needs to be restarted.");
                            AlertSimpleEvent(VmwareInstallationNeedsRestart);
                        }
                        else
                        {
                            Logger.LogError(this, "VMware installation failed.");
                            AlertSimpleEvent(VmwareInstallationError);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(this, "Exception caught while installing VMware.", ex);
                    AlertSimpleEvent(VmwareInstallationError);
                }
            });

        }

        public void LaunchVmwareResource(JsonProtocolLaunchRequest request)
        {
            // Runs on a background task; a null request, body or parameters throws inside the try
            // and is reported as VmwareLaunchError.
            Task t = Task.Run(() =>
            {
                Logger.LogInformation(this, "Executing VMware protocol launch request...");
                try
                {
                    string targetPath = request.RequestBody.Parameters.Message;
                    // The whole Message string is passed as the thing to start, with no arguments
                    // split off.
                    Process.Start(targetPath);
                    Logger.LogInformation(this, "Executed protocol launch request.");
                    AlertSimpleEvent(VmwareLaunchSuccess);
                }
                catch (Exception ex)
                {
                    this.Logger.LogException(this, "Exception caught while executing protocol launch request.", ex);
                    AlertSimpleEvent(VmwareLaunchError);
                }
                return;
            });
        }

        private System.ServiceModel.ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            // All four timeouts are 15 minutes, so an InstallVmware call may run that long before
            // the channel throws a TimeoutException.
            System.ServiceModel.NetNamedPipeBinding binding = new System.ServiceModel.NetNamedPipeBinding
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                SendTimeout = new TimeSpan(0, 15, 0)
            };

            // Only the factory is created here, and no connection is made until CreateChannel and
            // the first call, so an unreachable service shows up later as an exception in
            // InstallOrUpdateLauncher.
            System.ServiceModel.ChannelFactory<IUpdaterContract> serviceChannelFactory = new System.ServiceModel.ChannelFactory<IUpdaterContract>(
                binding,
                    new System.ServiceModel.EndpointAddress(
                    "net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
            return serviceChannelFactory;
        }

        private VmwareInstallationStatus CheckVmwareStatus(JsonUpgradeAppData vmwareData)
        {
            // UpToDate is the default result and is kept unless the version is missing or lower
            // than the minimum.
            VmwareInstallationStatus retVal = VmwareInstallationStatus.UpToDate;

            string result = GetVmwareVersion();

            if (string.IsNullOrEmpty(result))
            {
                this.Logger.LogInformation(this, "VMware version not found. VMware is not installed.");
                retVal = VmwareInstallationStatus.NotInstalled;
                return retVal;
            }

            // Both strings must parse as System.Version, and a malformed value throws here; for
            // example installed 10.2.0 against minimum 10.3 compares minor 2 < 3 and gives
            // NeedsUpdate, while 10.3.1 against 10.3 is UpToDate.
            Version installedVersion = new Version(result);
            Version minimalVersion = new Version(vmwareData.MinimumVersion);

            if (installedVersion < minimalVersion)
            {
                this.Logger.LogInformation(this, "Current version is less than minimal version. Current version: " + installedVersion.ToString() + " mminimal version: " + minimalVersion.ToString());
                retVal = VmwareInstallationStatus.NeedsUpdate;
            }
            else
            {
                this.Logger.LogInformation(this, "Current installation is up to date.");
            }

            return retVal;
        }

        private string GetVmwareVersion()
        {
            // Each property name under this upgrade-code key is treated as one installed product
            // code.
            string[] productCodes = RegistryReader.GetAllProperties("SOFTWARE\\Classes\\Installer\\UpgradeCodes\\7F8ABCB50CF2E7145947C2A22CA67BEC");
            if (productCodes == null)
            {
                return null;
            }

            // Zero or several product codes are both treated as not installed, because the version
            // lookup below needs a single code.
            if (productCodes.Length != 1)
            {
                return null;
            }

            this.Logger.LogInformation(this, "Detected VMware product code is: " + productCodes[0]);

            // Reads DisplayVersion from the installer data recorded under the LocalSystem SID, and
            // the result is returned unchanged to the callers.
            string result = RegistryReader.ReadFromRegistry(
                @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + productCodes[0] + @"\InstallProperties", "DisplayVersion");

            this.Logger.LogInformation(this, "Found VMware client version: " + result);
            return result;
        }

        private string DownloadInstallationFile(JsonUpgradeAppData vmwareData)
        {
            this.Logger.LogInformation(this, "Downloading VMware installation file...");
            string link = null;
            string targetFilePath = null;

            // The link is chosen by operating-system bitness, not by whether this process itself
            // is 64-bit.
            if (Environment.Is64BitOperatingSystem)
            {
                link = vmwareData.Links.Link64;
            }
            else
            {
                link = vmwareData.Links.Link86;
            }
            if (string.IsNullOrEmpty(link))
            {
                return null;
            }

            this.Logger.LogInformation(this, "Installation for VMware client can be downloaded from: " + link);
            // Takes the text after the last '/': a link ending in /setup.exe gives setup.exe, a
            // link ending in '/' gives an empty name that falls back to
            // DefaultInstallationFileName, and a link with no '/' is used whole as the name.
            string fileName = link.Substring(link.LastIndexOf('/') + 1);
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = DefaultInstallationFileName;
            }

            targetFilePath = Path.Combine(Path.GetTempPath(), fileName);
            this.Logger.LogInformation(this, "Installation file will be downloaded to: " + targetFilePath);

            // A leftover file from an earlier run is deleted first, so the File.Exists check after
            // the download reflects this download only.
            if (File.Exists(targetFilePath))
            {
                this.Logger.LogInformation(this, "File at the target path already exists. Remove it.");
                File.Delete(targetFilePath);
            }

            using (WebClient wc = new WebClient())
            {
                this.Logger.LogInformation(this, "Downloading file...");
                // DownloadFile blocks and throws on network or HTTP failure; that exception is not
                // caught here and reaches the catch in InstallOrUpdateLauncher.
                wc.DownloadFile(link, targetFilePath);
                this.Logger.LogInformation(this, "Downloaded file.");
            }

            if (!File.Exists(targetFilePath))
            {
                this.Logger.LogError(this, "File is not downloaded correctly.");
                AlertSimpleEvent(VmwareInstallationError);
                return null;
            }

            this.Logger.LogInformation(this, "Downloaded VMware installation file");
            return targetFilePath;
        }

        /// <summary>
        /// Receives the event's current delegate, which is null when nobody has subscribed, and
        /// invokes every handler synchronously on the calling thread.
        /// </summary>
        protected void AlertSimpleEvent(EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// Result of CheckVmwareStatus, where only UpToDate lets InstallOrUpdateLauncher skip the
    /// download and install.
    /// </summary>
    enum VmwareInstallationStatus
    {
        NotInstalled,
        UpToDate,
        NeedsUpdate
    }
}
