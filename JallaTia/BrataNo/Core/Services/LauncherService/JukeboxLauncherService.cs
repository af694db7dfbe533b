/*
 * Installs or updates the Jukebox player. It checks Windows Installer registry entries, downloads
 * the MSI that matches the operating system's bitness into the temp folder, and asks a local
 * service over a named pipe to run it. InstallLauncher and UpdateLauncher do the synchronous
 * checks and start an asynchronous WebClient download. The download's completion handler,
 * StartInstallLauncher or StartUpdateLauncher, queues a thread-pool callback that calls
 * IUpdaterContract and turns the returned exit code into events. The m_downloadPath field is the
 * state shared along this chain: it is set before the download, may be renamed by the update
 * handler, and is then read by the callbacks, so the steps must run in that order. Results reach
 * callers only through the public events, and the later steps raise them from download-completion
 * and thread-pool threads rather than from the caller's thread.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Principal;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Common.CommonTypes.Launcher;
using BrataNo.Core.Common.CommonTypes;

namespace BrataNo.Core.Services.LauncherService
{
    /// <summary>
    /// One instance holds a single download path, so overlapping install and update runs on the
    /// same instance share that field.
    /// </summary>
    public class JukeboxLauncherService : ILauncherService
    {
        #region constants

        private const string DisplayName = "DisplayName";

        private const string ProductName = "ProductName";

        private const string JukeboxPlayerRegistryName = @"Cloudpaging Player";

        /// <summary>
        /// This is the process name without the .exe extension, as Process.GetProcessesByName
        /// expects. Every matching process is killed before an update.
        /// </summary>
        private const string JukeboxPlayerProcessName = @"JukeboxPlayer";

        private const string JukeboxPlayerX86InstallerName = "Application Jukebox Player.msi";

        private const string JukeboxPlayerX64InstallerName = "Application Jukebox Player x64.msi";

        /// <summary>
        /// Splits dotted version strings such as "2.5.1" into parts that IsNewerVersion compares
        /// numerically.
        /// </summary>
        private const Char VersionSeparator = '.';

        #endregion constants

        #region fields

        /// <summary>
        /// Created once in the constructor. Each install or update callback opens a fresh channel
        /// from it to the local updater service.
        /// </summary>
        private ChannelFactory<IUpdaterContract> serviceChannelFactory;

        /// <summary>
        /// Local path of the downloaded MSI. DownloadLauncherInstallation writes it,
        /// StartUpdateLauncher may replace it after a rename, and the thread-pool callbacks pass it
        /// to the service.
        /// </summary>
        private string m_downloadPath;

        #endregion fields

        #region events

        /// <summary>
        /// LauncherInstalled, LauncherUpdated and LauncherInstallationError are the end results of
        /// a run. LauncherInstallingOrUpdating marks the start of real work, and
        /// LauncherInstallationProgressChange carries stage text such as downloading or installing.
        /// </summary>
        public event EventHandler<LauncherInstalledEventArgs> LauncherInstalled;
        public event EventHandler LauncherInstallingOrUpdating;
        public event EventHandler LauncherInstallationError;
        public event EventHandler<LauncherInstallationProgressChangeEventArgs> LauncherInstallationProgressChange;
        public event EventHandler<LauncherUpdatedEventArgs> LauncherUpdated;


        #endregion events

        #region constructor

        /// <summary>
        /// The channel factory is built here, so the binding and the endpoint stay fixed for the
        /// lifetime of the instance.
        /// </summary>
        public JukeboxLauncherService(ConfigurationBuilder configuration, ILogger logger)

        {
            this.ConfigurationBuilder = configuration;
            this.Logger = logger;
            this.serviceChannelFactory = GetServiceChannelFactory();
        }

        /// <summary>
        /// Uses a named-pipe binding on localhost with 15-minute open, close, send and receive
        /// timeouts. These timeouts bound how long InstallPlayer or UpdatePlayer may block before
        /// the call throws, which the callbacks turn into an installation error.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            //NetNamedPipeBinding way
            var namedPipeBinding = new NetNamedPipeBinding();
            namedPipeBinding.CloseTimeout = new TimeSpan(0, 15, 0);
            namedPipeBinding.OpenTimeout = new TimeSpan(0, 15, 0);
            namedPipeBinding.ReceiveTimeout = new TimeSpan(0, 15, 0);
            namedPipeBinding.SendTimeout = new TimeSpan(0, 15, 0);

            return new ChannelFactory<IUpdaterContract>(namedPipeBinding,
                new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
        }
        #endregion constructor

        #region methods

        /// <summary>
        /// If neither product key is found, raises LauncherInstallingOrUpdating and starts the
        /// download, returning before the download completes. Otherwise it raises LauncherInstalled
        /// with ToExecuteUpdate set to true and passes the versioning data on. Any exception thrown
        /// by the checks is logged and becomes LauncherInstallationError.
        /// </summary>
        public void InstallLauncher(JsonUpgradeAppData versioningData)
        {
            try
            {
                if (!IsJukeboxPlayerInstalled())
                {
                    AlertLauncherInstallingOrUpdating();
                    Logger.LogInformation(this, "Jukebox player is not installed. Downloading instalation...");
                    // Passing false makes StartInstallLauncher the completion handler.
                    DownloadLauncherInstallation(GetOsSpecificDownloadPath(versioningData), false);
                }
                else
                {
                    Logger.LogInformation(this, "Jukebox player is installed.");
                    AlertLauncherInstalled(true, versioningData, false);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while installing Jukebox player.", ex);
                AlertLauncherInstallationError();
            }
        }

        /// <summary>
        /// An update is started only when the installed version is below MinimumVersion. When no
        /// version is recorded, and when no update is needed, the method ends with LauncherUpdated
        /// carrying ToRestart false.
        /// </summary>
        public void UpdateLauncher(JsonUpgradeAppData versioningData)
        {
            try
            {
                Logger.LogInformation(this, "Updating Jukebox player...");

                string[] minimumVersionNumberArray = versioningData.MinimumVersion.Split(VersionSeparator);
                string[] newestVersionNumberArray = versioningData.LatestVersion.Split(VersionSeparator);

                string currentVersion = GetCurrentVersionNumber();
                if (currentVersion == null)
                {
                    Logger.LogError(this, "Jukebox player is not installed to the system.");
                    AlertLauncherUpdated(false);
                }
                else
                {
                    string[] currentVersionNumberArray = currentVersion.Split(VersionSeparator);

                    Logger.LogInformation(this, "Current Jukebox version is: " + currentVersion + ". Minimal Jukebox version is: " + versioningData.MinimumVersion);
                    // IsNewerVersion(minimum, current) is true when the minimum is higher. For
                    // example, minimum 3.1 against current 3.0.9 compares 3 with 3, then 1 with 0,
                    // so the update path runs.
                    if (!IsNewerVersion(minimumVersionNumberArray, currentVersionNumberArray))
                    {
                        Logger.LogInformation(this, "Jukebox player does not need to be updated.");
                        AlertLauncherUpdated(false);
                    }
                    else
                    {
                        AlertLauncherInstallingOrUpdating();

                        Logger.LogInformation(this, "Closing Jukebox player in order to start update.");
                        // Each running player process is killed and awaited before the download
                        // starts, so none is still running when the new package reaches the
                        // service.
                        foreach (Process process in Process.GetProcessesByName(JukeboxPlayerProcessName))
                        {
                            process.Kill();
                            process.WaitForExit();
                        }

                        Logger.LogInformation(this, "Updating Jukebox player. Downloading instalation...");
                        // Passing true makes StartUpdateLauncher the completion handler.
                        DownloadLauncherInstallation(GetOsSpecificDownloadPath(versioningData), true);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while updating Jukebox player.", ex);
                AlertLauncherInstallationError();
            }
        }

        public bool IsLauncherInstalled()
        {
            return IsJukeboxPlayerInstalled();
        }

        /// <summary>
        /// Returns false when no version is recorded, and true when the installed version is equal
        /// to or above MinimumVersion. Unlike UpdateLauncher, it has no try/catch, so a non-numeric
        /// version part makes Convert.ToInt32 throw to the caller.
        /// </summary>
        public bool IsUpToDate(JsonUpgradeAppData versioningData)
        {
            string[] minimumVersionNumberArray = versioningData.MinimumVersion.Split(VersionSeparator);

            string currentVersion = GetCurrentVersionNumber();
            if (currentVersion == null)
            {
                return false;
            }

            string[] currentVersionNumberArray = currentVersion.Split(VersionSeparator);

            if (!IsNewerVersion(minimumVersionNumberArray, currentVersionNumberArray))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts an asynchronous download and returns at once; the chosen handler continues the
        /// work when the file is complete. Only errors raised while starting the download are
        /// caught here, and download failures arrive in the handler's event args.
        /// </summary>
        private void DownloadLauncherInstallation(string webDownloadPath, bool updating)
        {
            try
            {
                AlertLauncherInstallationProgressChange("Downloading Jukebox player.");
                // Example: a URL ending in /player/Setup.msi gives the temp folder plus Setup.msi.
                // With no '/', LastIndexOf returns -1, so the whole string becomes the file name.
                m_downloadPath = Path.GetTempPath() +
                              webDownloadPath.Substring(webDownloadPath.LastIndexOf('/') + 1);

                using (WebClient webClient = new WebClient())
                {
                    Logger.LogInformation(this, "Started downloading instalation Jukebox player's installation... download path is: " + m_downloadPath);
                    if (updating)
                    {
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(StartUpdateLauncher);
                    }
                    else
                    {
                        webClient.DownloadFileCompleted += new AsyncCompletedEventHandler(StartInstallLauncher);
                    }
                    // The Uri constructor throws for a malformed link, and the catch below reports
                    // that as an installation error.
                    webClient.DownloadFileAsync(new Uri(webDownloadPath), m_downloadPath);
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Error while downloading Jukebox player installation.", ex);
                AlertLauncherInstallationError();
            }
        }

        /// <summary>
        /// Completion handler for a fresh install. It raises an error event if the download failed
        /// or was cancelled; otherwise it reports progress and moves the blocking service call onto
        /// a thread-pool thread.
        /// </summary>
        private void StartInstallLauncher(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null || e.Cancelled)
                {
                    Logger.LogError(this, "Jukebox player's installation was not downloaded. " + e.Error?.Message);
                    AlertLauncherInstallationError();
                    return;
                }

                AlertLauncherInstallationProgressChange("Installing Jukebox player.");

                Logger.LogInformation(this, "Started installing Jukebox player...");

                ThreadPool.QueueUserWorkItem(InstallLauncherCallback, null);
            }
            catch (Exception)
            {
                AlertLauncherInstallationError();
            }
        }

        /// <summary>
        /// Makes the same checks as StartInstallLauncher. It then renames the downloaded file to
        /// the package name recorded in the installed product's Windows Installer SourceList before
        /// queueing UpdateLauncherCallback.
        /// </summary>
        private void StartUpdateLauncher(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Error != null || e.Cancelled)
                {
                    Logger.LogError(this, "Jukebox player's installation was not downloaded. " + e.Error?.Message);
                    AlertLauncherInstallationError();
                    return;
                }

                // The two product keys are tried in the same order as in the version and install
                // checks.
                string msiPackageName = RegistryReader.ReadFromRegistry(@"SOFTWARE\Classes\Installer\Products\C7BF6F322E1CB194191A40145D91B17C\SourceList", "PackageName");
                if (msiPackageName == null)
                {
                    msiPackageName = RegistryReader.ReadFromRegistry(@"SOFTWARE\Classes\Installer\Products\C7BF6F322E1CB194191A40145D91B18C\SourceList", "PackageName");
                }

                string msiFileName = Path.GetFileName(m_downloadPath);
                Logger.LogInformation(this, "Original msi name is: " + msiPackageName + " downloaded msi name is: " + m_downloadPath);
                // If both lookups return null, this call throws, and the catch turns that into
                // LauncherInstallationError.
                if (!msiPackageName.Equals(msiFileName))
                {
                    string path = Path.GetDirectoryName(m_downloadPath);
                    string pathForNewMsi = path + Path.DirectorySeparatorChar + msiPackageName;

                    // An existing file at the target name is deleted first, because File.Move
                    // throws when the destination exists.
                    if (File.Exists(pathForNewMsi))
                    {
                        File.Delete(pathForNewMsi);
                    }

                    File.Move(m_downloadPath, pathForNewMsi);
                    // The callback reads this field, so it must point at the renamed file before
                    // the work item is queued.
                    m_downloadPath = pathForNewMsi;
                    Logger.LogInformation(this, "Msi file renamed. New file name is: " + pathForNewMsi);
                }

                AlertLauncherInstallationProgressChange("Installing Jukebox player.");

                Logger.LogInformation(this, "Started updating Jukebox player...");

                ThreadPool.QueueUserWorkItem(UpdateLauncherCallback, null);
            }
            catch (Exception)
            {
                AlertLauncherInstallationError();
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread. Exit codes 0 and 3010 (Windows Installer success with
        /// restart required) both write the registry settings and raise LauncherInstalled with
        /// ToRestart false. Any other code, or an exception, raises LauncherInstallationError.
        /// </summary>
        private void InstallLauncherCallback(Object state)
        {
            try
            {
                Logger.LogInformation(this, "Sending InstallPlayer message to JallaTia service with path : " + m_downloadPath);

                // InstallPlayer blocks until the service returns an exit code or the binding's
                // timeout elapses.
                IUpdaterContract updaterContract = serviceChannelFactory.CreateChannel();
                int exitCode = updaterContract.InstallPlayer(m_downloadPath);

                if (exitCode == 0)
                {
                    Logger.LogInformation(this, "msiexec successfully completed installation.");
                    Logger.LogInformation(this, "Writing registry keys for Jukebox player.");
                    SetupJukeboxRegistryConfiguration();

                    AlertLauncherInstalled(false, null, false);
                }
                else if (exitCode == 3010)
                {
                    Logger.LogInformation(this, "msiexec successfully completed installation, but restart is required.");
                    SetupJukeboxRegistryConfiguration();
                    AlertLauncherInstalled(false, null, false);
                }
                else
                {
                    Logger.LogInformation(this, "msiexec failed to complete installation. Error code is: " + exitCode);
                    AlertLauncherInstallationError();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while running msiexec to install Jukebox player.", ex);
                AlertLauncherInstallationError();
            }
        }

        /// <summary>
        /// Sets three DWORD values of 1 under HKEY_LOCAL_MACHINE through RegistryWriter. It runs
        /// only after a successful install, not after an update, and writing to that hive normally
        /// needs administrative rights.
        /// </summary>
        private void SetupJukeboxRegistryConfiguration()
        {
            Logger.LogInformation(this, "from APP:JUKEBOX registry WRITER triggered");
            RegistryWriter.WriteToRegistry(Microsoft.Win32.Registry.LocalMachine, RegistryConstants.StreamingCoreSettingsKey, RegistryConstants.StreamingCoreDisableLocalPagingProperty, 1, RegistryValueKind.DWord);
            RegistryWriter.WriteToRegistry(Microsoft.Win32.Registry.LocalMachine, RegistryConstants.StreamingCoreAppEventKey, RegistryConstants.StreamingCoreAllowLocalSystemProperty, 1, RegistryValueKind.DWord);
            RegistryWriter.WriteToRegistry(Microsoft.Win32.Registry.LocalMachine, RegistryConstants.StreamingCoreDriverKey, RegistryConstants.StreamingCorePhysicalLayerModeProperty, 1, RegistryValueKind.DWord);
        }

        /// <summary>
        /// Counterpart of InstallLauncherCallback for updates. Exit code 0 raises LauncherUpdated
        /// with ToRestart false and 3010 raises it with ToRestart true. Other codes, or an
        /// exception, raise LauncherInstallationError, and no registry settings are written.
        /// </summary>
        private void UpdateLauncherCallback(Object state)
        {
            try
            {
                Logger.LogInformation(this, "Sending UpdatePlayer message to JallaTia service.");
                IUpdaterContract updaterContract = serviceChannelFactory.CreateChannel();
                int exitCode = updaterContract.UpdatePlayer(m_downloadPath);
                if (exitCode == 0)
                {
                    Logger.LogInformation(this, "msiexec successfully completed updating.");
                    
                    AlertLauncherUpdated(false);
                }
                else if (exitCode == 3010)
                {
                    Logger.LogInformation(this, "msiexec successfully completed updating, but restart is required.");
                    AlertLauncherUpdated(true);
                }
                else
                {
                    Logger.LogError(this, "msiexec failed to complete updating. Error code is: " + exitCode);
                    AlertLauncherInstallationError();
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(
                    this, "Exception caught while running msiexec to update Jukebox player.", ex);
                AlertLauncherInstallationError();
            }

        }

        private string GetCurrentVersionNumber()
        {
            return GetJukeboxPlayerVersion();
        }

        /// <summary>
        /// Reads DisplayVersion from the Windows Installer data stored for the LocalSystem account
        /// (SID S-1-5-18). The second product key is tried only when the first yields null, and
        /// null here means neither key holds the value.
        /// </summary>
        private string GetJukeboxPlayerVersion()
        {
            Logger.LogInformation(this, "Updating, getting Jukebox player's version.");
            string subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C7BF6F322E1CB194191A40145D91B17C\InstallProperties";
            string getValue = "DisplayVersion";

            string version = GetValueFromSubKey(Registry.LocalMachine, subKey, getValue);
            if (version == null)
            {
                subKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\C7BF6F322E1CB194191A40145D91B18C\InstallProperties";
                version = GetValueFromSubKey(Registry.LocalMachine, subKey, getValue);
            }

            Logger.LogInformation(this, "Value read for Jukebox player's version: " + version);
            return version;
        }

        /// <summary>
        /// Looks for the Version value under HKEY_CLASSES_ROOT Installer\Products for either
        /// product key. The value itself is discarded, and only its presence decides the result.
        /// </summary>
        private bool IsJukeboxPlayerInstalled()
        {
            Logger.LogInformation(this, "Checking if Jukebox player is installed.");

            string subKey = @"Installer\Products\C7BF6F322E1CB194191A40145D91B17C";
            string getValue = "Version";

            string id = GetValueFromSubKey(Registry.ClassesRoot, subKey, getValue);
            if (id == null)
            {
                subKey = @"Installer\Products\C7BF6F322E1CB194191A40145D91B18C";
                id = GetValueFromSubKey(Registry.ClassesRoot, subKey, getValue);
            }

            bool installed = (id != null);

            Logger.LogInformation(this, "Jukebox player install status : " + installed);
            return installed;
        }

        /// <summary>
        /// Opens the key read-only and returns the value as text through ToString, or null when the
        /// key or the value is absent. The using block releases the key handle.
        /// </summary>
        private string GetValueFromSubKey(RegistryKey root, string subKeyName, string attributeName)
        {
            string value = null;

            using (RegistryKey subKey = root.OpenSubKey(subKeyName))
            {
                if (subKey != null)
                {
                    Logger.LogVerbose(this, "Reading the key: " + subKey.Name);

                    //gets property on a key
                    object getValue = subKey.GetValue(attributeName);

                    if (getValue != null)
                    {
                        value = getValue.ToString();
                    }
                    Logger.LogVerbose(this, "Value read: " + value);
                }
                else
                {
                    Logger.LogVerbose(this, "Key " + subKeyName + @"\" + attributeName + " is null...");
                }
            }

            return value;
        }

        /// <summary>
        /// Returns true when currentVersion is lower than minimumVersion, comparing parts as
        /// integers up to the shorter length. When those parts tie, length decides: minimum 2.5.1
        /// against current 2.5 gives true, while 2.5 against 2.5.0 gives false. Equal versions give
        /// false, and non-numeric parts make Convert.ToInt32 throw FormatException.
        /// </summary>
        private bool IsNewerVersion(string[] minimumVersion, string[] currentVersion)
        {
            int minLength = minimumVersion.Length;
            if (currentVersion.Length < minLength)
            {
                minLength = currentVersion.Length;
            }

            for (int i = 0; i < minLength; i++)
            {
                int min = Convert.ToInt32(minimumVersion[i]);
                int curr = Convert.ToInt32(currentVersion[i]);

                if (min > curr)
                {
                    return true;
                }
                else if (min < curr)
                {
                    return false;
                }
            }

            if (minimumVersion.Length > currentVersion.Length)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Picks the 64-bit link whenever the operating system is 64-bit, even if the current
        /// process is 32-bit; otherwise it uses the x86 link.
        /// </summary>
        private string GetOsSpecificDownloadPath(JsonUpgradeAppData versioningData)
        {
            string downloadUrl = versioningData.Links.Link86;
            if (Environment.Is64BitOperatingSystem)
            {
                downloadUrl = versioningData.Links.Link64;
            }

            return downloadUrl;
        }

        /// <summary>
        /// Converts the text to UTF-8 bytes and reads a JsonUpgradeResponse from them with
        /// DataContractJsonSerializer. Malformed JSON makes ReadObject throw.
        /// </summary>
        private static JsonUpgradeResponse DeserializeUpgradeRequest(string responseData)
        {
            byte[] byteArray = Encoding.UTF8.GetBytes(responseData);
            using (MemoryStream stream = new MemoryStream(byteArray))
            {
                DataContractJsonSerializer json = new DataContractJsonSerializer(typeof(JsonUpgradeResponse));
                return (JsonUpgradeResponse)json.ReadObject(stream);
            }
        }

        #region AlertMethods

        /// <summary>
        /// Each Alert method copies the event delegate to a local before the null check, so a
        /// handler removed on another thread between the check and the call cannot cause a
        /// NullReferenceException. Handlers run synchronously on the raising thread, which may be a
        /// download or thread-pool thread.
        /// </summary>
        protected void AlertLauncherInstalled(bool toExecuteUpdate, JsonUpgradeAppData versioningData, bool toRestart)
        {
            var eh = LauncherInstalled;

            if (eh != null)
            {
                var evt = new LauncherInstalledEventArgs();
                evt.ToExecuteUpdate = toExecuteUpdate;
                evt.VersioningData = versioningData;
                evt.ToRestart = toRestart;
                eh(this, evt);
            }
        }

        protected void AlertLauncherInstallationProgressChange(string state)
        {
            var eh = LauncherInstallationProgressChange;

            if (eh != null)
            {
                var evt = new LauncherInstallationProgressChangeEventArgs();
                evt.InstallationState = state;
                eh(this, evt);
            }
        }

        protected void AlertLauncherInstallationError()
        {
            var eh = LauncherInstallationError;

            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        protected void AlertLauncherInstallingOrUpdating()
        {
            var eh = LauncherInstallingOrUpdating;

            if (eh != null)
            {
                eh(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// ToRestart is true only for exit code 3010 from the update callback.
        /// </summary>
        protected void AlertLauncherUpdated(bool toRestart)
        {
            var eh = LauncherUpdated;

            if (eh != null)
            {
                var evt = new LauncherUpdatedEventArgs();
                evt.ToRestart = toRestart;

                eh(this, evt);
            }
        }

        #endregion AlertMethods

        #endregion methods

        #region properties

        /// <summary>
        /// The logger is settable, so replacing it after construction affects every later log call,
        /// including calls from callbacks still running.
        /// </summary>
        public ILogger Logger
        {
            get;
            set;
        }

        public ConfigurationBuilder ConfigurationBuilder
        {
            get;
            set;
        }

        #endregion properties
    }
}
