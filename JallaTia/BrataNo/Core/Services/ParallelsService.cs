/*
 * Installs, updates and launches a Parallels client on Windows, and reports each outcome through
 * events. The installed version and client path come from Windows Installer data in the registry,
 * and CheckParallelsStatus compares that version with the minimum in the supplied versioning data.
 * InstallOrUpdateLauncher and LaunchParallelsResource run their work on a thread-pool task and
 * return at once, so callers learn results only from the events, which fire on that background
 * thread. Installation downloads the installer file to the temp folder and passes its path over a
 * named-pipe WCF channel to a separate updater service, whose integer result selects success,
 * restart or error. Launching starts the client with the request's arguments and brings its logon
 * windows to the front.
 */
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Common.Wrapper;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public class ParallelsService : IParallelsService
    {
        /// <summary>
        /// Used as the download file name when the link has nothing after its last '/'.
        /// </summary>
        private const string DefaultInstallationFileName = "Parallels.msi";
        /// <summary>
        /// Win32 z-order handles and SetWindowPos flags; NOMOVE and NOSIZE make SetWindowPos ignore
        /// the position and size arguments, so only the z-order changes.
        /// </summary>
        private static readonly IntPtr HWND_TOP = new IntPtr(0);
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);
        const UInt32 SWP_NOSIZE = 0x0001;
        const UInt32 SWP_NOMOVE = 0x0002;
        const UInt32 SWP_SHOWWINDOW = 0x0040;

        /// <summary>
        /// Backing delegates for the public events below, handed directly to AlertSimpleEvent when
        /// an outcome is reported.
        /// </summary>
        private EventHandler m_parallelsInstallingOrUpdating;
        private EventHandler m_parallelsInstallationSuccess;
        private EventHandler m_parallelsInstallationError;
        private EventHandler m_parallelsInstallationNeedsRestart;
        private EventHandler m_parallelsInstallationProgress;
        private EventHandler m_parallelsLaunchSuccess;
        private EventHandler m_parallelsLaunchError;
        private EventHandler m_parallelsLaunchProgress;

        /// <summary>
        /// Built once in the constructor; each installation request opens a new channel from it.
        /// </summary>
        private ChannelFactory<IUpdaterContract> serviceChannelFactory;

        public event EventHandler ParallelsInstallingOrUpdating
        {
            add { m_parallelsInstallingOrUpdating += value; }
            remove { m_parallelsInstallingOrUpdating -= value; }
        }

        public event EventHandler ParallelsInstallationSuccess
        {
            add { m_parallelsInstallationSuccess += value; }
            remove { m_parallelsInstallationSuccess -= value; }
        }

        public event EventHandler ParallelsInstallationError
        {
            add { m_parallelsInstallationError += value; }
            remove { m_parallelsInstallationError -= value; }
        }

        public event EventHandler ParallelsInstallationNeedsRestart
        {
            add { m_parallelsInstallationNeedsRestart += value; }
            remove { m_parallelsInstallationNeedsRestart -= value; }
        }

        public event EventHandler ParallelsInstallationProgress
        {
            add { m_parallelsInstallationProgress += value; }
            remove { m_parallelsInstallationProgress -= value; }
        }

        public event EventHandler ParallelsLaunchSuccess
        {
            add { m_parallelsLaunchSuccess += value; }
            remove { m_parallelsLaunchSuccess -= value; }
        }

        public event EventHandler ParallelsLaunchError
        {
            add { m_parallelsLaunchError += value; }
            remove { m_parallelsLaunchError -= value; }
        }

        public event EventHandler ParallelsLaunchProgress
        {
            add { m_parallelsLaunchProgress += value; }
            remove { m_parallelsLaunchProgress -= value; }
        }

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint processId);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowText(IntPtr hWnd, StringBuilder strText, int maxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        static extern int GetWindowTextLength(IntPtr hWnd);

        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);
        [DllImport("user32.dll")]
        static extern bool EnumWindows(EnumWindowsProc enumProc, IntPtr lParam);

        /// <summary>
        /// Returns an empty string for windows with no title, so callers can call Contains on the
        /// result without a null check.
        /// </summary>
        public static string GetWindowText(IntPtr hWnd)
        {
            int length = GetWindowTextLength(hWnd);
            if (length > 0)
            {
                // The extra character leaves room for the terminating null that GetWindowText
                // writes, so the whole title fits.
                var sb = new StringBuilder(length + 1);
                GetWindowText(hWnd, sb, sb.Capacity);
                return sb.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// EnumWindows visits every top-level window and runs the callback on the calling thread,
        /// so the list is complete when the call returns. The list keeps only windows owned by the
        /// given process whose title contains "Logon -"; every title of that process is logged,
        /// which helps when no window matches.
        /// </summary>
        public IEnumerable<IntPtr> FindWindows(int parallelsPid)
        {
            var windows = new List<IntPtr>();

            EnumWindows(delegate (IntPtr wnd, IntPtr param) {
                uint windowPid = 0;
                GetWindowThreadProcessId(wnd, out windowPid);
                if (windowPid == parallelsPid)
                {
                    var title = GetWindowText(wnd);
                    Logger.LogVerbose(this, "Window " + wnd + " title is: " + title);
                    if (title.Contains("Logon -"))
                    {
                        windows.Add(wnd);
                    }
                }
                // Returning true tells EnumWindows to keep enumerating instead of stopping at the
                // first match.
                return true;
            }, IntPtr.Zero);

            return windows;
        }

        protected ConfigurationBuilder Configuration { get; private set; }
        protected ILogger Logger { get; private set; }


        /// <summary>
        /// The configuration is only stored; the logger is used by every operation to record
        /// progress.
        /// </summary>
        public ParallelsService(ConfigurationBuilder configuration, ILogger logger)
        {
            Configuration = configuration;
            Logger = logger;

            serviceChannelFactory = GetServiceChannelFactory();
        }

        /// <summary>
        /// Installed means a version could be read from the registry; a missing or ambiguous
        /// product entry counts as not installed.
        /// </summary>
        public bool IsLauncherInstalled()
        {
            string parallelsVersion = GetParallelsVersion();

            if (string.IsNullOrEmpty(parallelsVersion))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Both NotInstalled and NeedsUpdate give false. A malformed version string makes the
        /// Version constructor throw, and here that exception reaches the caller.
        /// </summary>
        public bool IsUpToDate(JsonUpgradeAppData versioningData)
        {
            ParallelsInstallationStatus status = CheckParallelsStatus(versioningData);

            if (status == ParallelsInstallationStatus.UpToDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns immediately. The task raises exactly one final event (success, restart or error)
        /// on each path it completes, and raises Progress up to three times along the way. Any
        /// exception, including one from the pipe call, is turned into the error event.
        /// </summary>
        public void InstallOrUpdateLauncher(JsonUpgradeAppData parallelsData)
        {
            Task.Run(() =>
            {
                try
                {
                    Logger.LogInformation(this, "Started installing or updating Parallels client.");

                    if (parallelsData == null)
                    {
                        Logger.LogError(this, "Versioning data for Parallels client is corrupted.");
                        AlertSimpleEvent(m_parallelsInstallationError);
                        return;
                    }

                    // A current installation raises only the success event, with no download.
                    ParallelsInstallationStatus status = CheckParallelsStatus(parallelsData);

                    if (status == ParallelsInstallationStatus.UpToDate)
                    {
                        Logger.LogInformation(this, "Parallels installation is present and is up to date. No action needs to be taken.");
                        AlertSimpleEvent(m_parallelsInstallationSuccess);
                        return;
                    }

                    Logger.LogInformation(this, "Starting installing or updating procedure. Installation status is: " + Enum.GetName(typeof(ParallelsInstallationStatus), status));
                    AlertSimpleEvent(m_parallelsInstallingOrUpdating);
                    AlertSimpleEvent(m_parallelsInstallationProgress);

                    string getInstallationFilePath = DownloadInstallationFile(parallelsData);

                    if (string.IsNullOrEmpty(getInstallationFilePath))
                    {
                        Logger.LogError(this, "Failed to download installation file.");
                        AlertSimpleEvent(m_parallelsInstallationError);
                        return;
                    }

                    AlertSimpleEvent(m_parallelsInstallationProgress);

                    // The result is read as 0 for success, above 0 for a restart being needed, and
                    // below 0 for failure. For example, a returned 3 raises NeedsRestart.
                    int installationResult = -1;

                    IUpdaterContract contract = serviceChannelFactory.CreateChannel(); ;

                    Logger.LogInformation(this, "Starting installation of Parallels client.");
                    installationResult = contract.InstallParallels(getInstallationFilePath);
                    Logger.LogInformation(this, "Parallels installation completed. Status is: " + installationResult);
                    AlertSimpleEvent(m_parallelsInstallationProgress);

                    
                    if (installationResult == 0) {
                        Logger.LogInformation(this, "Parallels installation was successful.");
                        AlertSimpleEvent(m_parallelsInstallationSuccess);
                    }
                    else if(installationResult > 0)
                    {
                        Logger.LogWarning(this, "In order to complete the installation of Parallels computer needs to be restarted.");
                        AlertSimpleEvent(m_parallelsInstallationNeedsRestart);
                    }
                    else
                    {
                        Logger.LogError(this, "Parallels installation failed.");
                        AlertSimpleEvent(m_parallelsInstallationError);
                    }
                    
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Exception caught while installing Parallels.", ex);
                    AlertSimpleEvent(m_parallelsInstallationError);
                }
            });
        }

        /// <summary>
        /// Masks the values that follow q!=' and password: ' up to the next single quote, so the
        /// argument string can be logged. Both patterns use the same mask of 6 to 15 asterisks
        /// (Random.Next excludes the upper bound 16), so the logged length does not follow the real
        /// value. For example, password: 'abc' becomes password: '******' when the mask has six
        /// asterisks.
        /// </summary>
        private string HidePassword(string str) {
            string replaceTo = "";
            Random r = new Random();
            for (int j=r.Next(6,16), i=0; i < j; i++) {
                replaceTo += "*";
            }
            string pattern = @"q!='.+?(?=')";
            string replacement = "q!='" + replaceTo;
            Regex rgx = new Regex(pattern);
            string result = rgx.Replace(str, replacement);

            str = result;
            pattern = @"password: '.+?(?=')";
            replacement = "password: '" + replaceTo;
            Regex rgx2 = new Regex(pattern);
            result = rgx2.Replace(str, replacement);
            return result;
        }

        /// <summary>
        /// Returns immediately; the task reports its result through the LaunchSuccess or
        /// LaunchError event. A missing client path or empty arguments raises the error without
        /// starting anything.
        /// </summary>
        public void LaunchParallelsResource(JsonParallelsRdpLaunchRequest request)
        {
            Task.Run(() =>
            {
                try
                {
                    string parallelsLocation = DetectParallelsClientLocation();

                    if (string.IsNullOrEmpty(parallelsLocation))
                    {
                        Logger.LogError(this, "Parallels client location not found.");
                        AlertSimpleEvent(m_parallelsLaunchError);
                        return;
                    }

                    Logger.LogInformation(this, "Parallels client location is: " + parallelsLocation);

                    string parallelsArguments = request.RequestBody.Parameters.tsClientParams;

                    if (string.IsNullOrEmpty(parallelsArguments))
                    {
                        Logger.LogError(this, "No arguments for Parallels client found.");
                        AlertSimpleEvent(m_parallelsLaunchError);
                        return;
                    }

                    // The arguments are passed to the client unchanged; only the logged copy is
                    // masked.
                    Logger.LogInformation(this, "Arguments for Parallels client are: " + HidePassword(parallelsArguments));

                    Logger.LogInformation(this, "Starting Parallels client...");

                    ProcessStartInfo processStartInfo = new ProcessStartInfo();
                    processStartInfo.FileName = parallelsLocation;
                    processStartInfo.Arguments = parallelsArguments;                      
                    
                    using Process process = Process.Start(processStartInfo);
                    // WaitForInputIdle waits until the client's message loop is idle. The extra
                    // second gives its logon window time to be created before the windows are
                    // enumerated.
                    process.WaitForInputIdle();

                    Thread.Sleep(1000);

                    var windows = FindWindows(process.Id);

                    if (windows.Count() == 0) {
                        Logger.LogInformation(this, "No window found.");
                    }

                    // Setting each window topmost and then clearing the flag lifts it above other
                    // windows without leaving it pinned on top. The launch still counts as a
                    // success when no matching window is found.
                    foreach (IntPtr wnd in windows) {
                        Logger.LogInformation(this, "Set foreground for: " + wnd + " is: " + SetForegroundWindow(wnd));
                        Logger.LogInformation(this, "Set topmost for: " + wnd + " is: " + SetWindowPos(wnd, HWND_TOPMOST, 0,0,0,0, SWP_NOMOVE| SWP_NOSIZE| SWP_SHOWWINDOW));
                        Logger.LogInformation(this, "Setting parallels window as topmost.");
                        SetWindowPos(wnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_SHOWWINDOW);
                    }

                    Logger.LogInformation(this, "Started Parallels client.");

                    AlertSimpleEvent(m_parallelsLaunchSuccess);
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Exception caught while executing Parallels launch request.", ex);
                    AlertSimpleEvent(m_parallelsLaunchError);
                }
            });
        }

        

        /// <summary>
        /// The channel factory talks to a fixed named-pipe endpoint on the local machine. Open,
        /// send, receive and close each wait up to 15 minutes, which covers a long installer run
        /// inside InstallParallels.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory() {
            return new ChannelFactory<IUpdaterContract>(new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0,15,0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                SendTimeout = new TimeSpan(0, 15, 0)                
            },
                new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService")
                );
        }

        /// <summary>
        /// Starts from UpToDate and downgrades only when no version is found or the installed
        /// version is lower. For example, an installed 18.1.2 against a minimum of 18.2 gives
        /// NeedsUpdate, while 18.2.0 against 18.2 stays UpToDate.
        /// </summary>
        private ParallelsInstallationStatus CheckParallelsStatus(JsonUpgradeAppData parallelsData)
        {
            ParallelsInstallationStatus result = ParallelsInstallationStatus.UpToDate;

            string currentParallelsVersion = GetParallelsVersion();

            if (string.IsNullOrEmpty(currentParallelsVersion))
            {
                Logger.LogInformation(this, "Parallels version not found. Parallels is not installed.");
                result = ParallelsInstallationStatus.NotInstalled;
            }
            else
            {
                Version currentVersion = new Version(currentParallelsVersion);
                Version mVersion = new Version(parallelsData.MinimumVersion);

                if (currentVersion < mVersion)
                {
                    Logger.LogInformation(this, "Current version is less than minimal version. Current version: " + currentVersion.ToString() + " mminimal version: " + mVersion.ToString());
                    result = ParallelsInstallationStatus.NeedsUpdate;
                }
                else
                {
                    Logger.LogInformation(this, "Current installation is up to date.");
                }

            }

            return result;
        }

        /// <summary>
        /// Reads the product code stored under the client's installer upgrade-code key; anything
        /// other than exactly one entry returns null. It then reads DisplayVersion from that
        /// product's machine-wide (LocalSystem SID) installer data.
        /// </summary>
        private string GetParallelsVersion()
        {
            string[] prodCodes = RegistryReader.GetAllProperties(@"SOFTWARE\Classes\Installer\UpgradeCodes\51E695CB4D4931544A572C816674295D");
            if (prodCodes == null || prodCodes.Length != 1) {
                return null;
            }
            Logger.LogInformation(this, "Detected Parallels product code is: " + prodCodes[0]);

            string version = RegistryReader.ReadFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\"+ prodCodes[0] + @"\InstallProperties", "DisplayVersion");

            Logger.LogInformation(this, "Found Parallels client version: " + version);

            return version;
        }

        /// <summary>
        /// Picks the 64-bit or 32-bit link from the operating system's bitness and downloads the
        /// file into the temp folder. It returns the local path, or null when the link is empty or
        /// no file exists afterwards. Errors thrown by WebClient are not caught here and reach the
        /// caller's catch block.
        /// </summary>
        private string DownloadInstallationFile(JsonUpgradeAppData parallelsData)
        {
            Logger.LogInformation(this, "Downloading Parallels installation file...");
            string downloadLink = null;
            string downloadTargetFile = null;

            if (Environment.Is64BitOperatingSystem)
            {
                downloadLink = parallelsData.Links.Link64;
            }
            else
            {
                downloadLink = parallelsData.Links.Link86;
            }

            if (string.IsNullOrEmpty(downloadLink))
            {
                return null;
            }

            Logger.LogInformation(this, "Installation for Parallels client can be downloaded from: " + downloadLink);

            // Keeps the text after the last '/': a link ending in /files/Setup.msi gives
            // Setup.msi. A link without '/' gives the whole link, because LastIndexOf returns -1
            // and the substring starts at 0, and a link ending in '/' gives an empty name.
            string installationFileName = downloadLink.Substring(downloadLink.LastIndexOf('/') + 1);

            if (string.IsNullOrEmpty(installationFileName))
            {
                installationFileName = DefaultInstallationFileName;
            }

            downloadTargetFile = Path.Combine(Path.GetTempPath(), installationFileName);
            Logger.LogInformation(this, "Installation file will be downloaded to: " + downloadTargetFile);

            // An older file at the same path is removed first, so the existence check after the
            // download only succeeds for a newly written file.
            if (File.Exists(downloadTargetFile))
            {
                Logger.LogInformation(this, "File at the target path already exists. Remove it.");
                File.Delete(downloadTargetFile);
            }

            using (WebClient webClient = new WebClient())
            {
                Logger.LogInformation(this, "Downloading file...");
                webClient.DownloadFile(downloadLink, downloadTargetFile);
                Logger.LogInformation(this, "Downloaded file.");
            }

            if (!File.Exists(downloadTargetFile))
            {
                Logger.LogError(this, "File is not downloaded correctly.");
                AlertSimpleEvent(m_parallelsInstallationError);
                return null;
            }
            
            Logger.LogInformation(this, "Downloaded Parallels installation file");
            return downloadTargetFile;
        }

        /// <summary>
        /// Takes the backing delegate's current value, so handlers subscribed later are not called
        /// for this raise. Handlers run on the caller's thread, which is a thread-pool thread for
        /// both public operations.
        /// </summary>
        protected void AlertSimpleEvent(EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Expects exactly one value name under the client's installer component key and returns
        /// that value's data as the executable path; with zero or several names it returns null.
        /// </summary>
        private string DetectParallelsClientLocation()
        {
            string[] parallelsLaucherPaths = RegistryReader.GetAllProperties(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components\F30ED09C501570841998B621D23FD219");

            if (parallelsLaucherPaths == null || parallelsLaucherPaths.Length != 1)
            {
                return null;
            }
   
            return RegistryReader.ReadFromRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Components\F30ED09C501570841998B621D23FD219", parallelsLaucherPaths[0]);
        }
    }

    /// <summary>
    /// The numeric values are fixed explicitly, and the install log prints the name of the status.
    /// </summary>
    internal enum ParallelsInstallationStatus
    {
        NotInstalled = 0,
        UpToDate = 1,
        NeedsUpdate = 2
    }
}
