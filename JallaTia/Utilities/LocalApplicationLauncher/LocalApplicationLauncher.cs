/*
 * Starts local executables described by a JsonLocalLaunchRequest. The executable path is taken
 * from the request directly, from a registry App Paths entry, or from an Uninstall entry's install
 * location, depending on the ApplicationType string. ExecuteLaunchRequest hands the work to the
 * thread pool and reports the outcome only through the success and error events, writing details
 * to the injected logger. The two registry-based paths check that the resolved file or folder
 * exists before starting anything; the direct path does not.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Logger;

namespace Utilities.LocalApplicationLauncher
{
    public class LocalApplicationLauncher
    {
        /// <summary>
        /// Every launch step logs through this property, so it must be set before
        /// ExecuteLaunchRequest runs.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Both events are raised on a thread-pool thread, not the caller's, so handlers that touch
        /// UI must marshal back to the UI thread.
        /// </summary>
        public event EventHandler ApplicationLaunchSuccess;

        public event EventHandler ApplicationLaunchError;

        public LocalApplicationLauncher(ILogger logger)
        {
            Logger = logger;
        }

        /// <summary>
        /// Returns at once; the caller learns the result only from the events. A false return from
        /// either registry-based helper, or any exception (for example from Process.Start or a null
        /// LaunchExe), raises ApplicationLaunchError. Otherwise ApplicationLaunchSuccess is raised
        /// once the process has started, without waiting for it to exit.
        /// </summary>
        public void ExecuteLaunchRequest(JsonLocalLaunchRequest request)
        {
            Task.Run(() =>
            {
                try
                {
                    Logger.LogInformation(this, "Executing local launch request...");
                    // ApplicationType is compared with the same constants Deserialize used for
                    // routing. Any value other than the two registry variants, such as
                    // LocalLaunch, falls through to the simple launch.
                    if (JsonLaunchRequestTypes.LocalLaunchAppPath.Equals(request.RequestBody.ApplicationType))
                    {
                        if (!ExecuteAppPathLaunch(request.RequestBody.Parameters))
                        {
                            AlertSimpleEvent(ApplicationLaunchError);
                            return;
                        }
                    }
                    else if (JsonLaunchRequestTypes.LocalLaunchInstallerKey.Equals(request.RequestBody.ApplicationType))
                    {
                        if (!ExecuteInstallerKeyLaunch(request.RequestBody.Parameters))
                        {
                            AlertSimpleEvent(ApplicationLaunchError);
                            return;
                        }
                    }
                    else
                    {
                        ExecuteSimpleLaunch(request.RequestBody.Parameters);
                    }
                    AlertSimpleEvent(ApplicationLaunchSuccess);
                    Logger.LogInformation(this, "Executed local launch request.");
                }
                catch (Exception e)
                {
                    Logger.LogException(this, "Exception caught while executiong launch request.", e);
                    AlertSimpleEvent(ApplicationLaunchError);
                }
            });
        }

        /// <summary>
        /// LaunchExe, with slashes stripped, names the App Paths subkey: "/app.exe" becomes
        /// "app.exe". The path read from that key is expanded and unquoted, and it must point to an
        /// existing file. The key's Path value, used unchanged, becomes the working directory and
        /// may be empty.
        /// </summary>
        private bool ExecuteAppPathLaunch(JsonLocalLaunchParameters parameters)
        {
            Logger.LogInformation(this, "Executing app path local launch request...");
            var exePath = FindAppPathsExePath(TrimSlashes(parameters.LaunchExe));
            if (string.IsNullOrEmpty(exePath))
            {
                Logger.LogError(this, "Exe path for the requested AppPaths launch request is empty.");
                return false;
            }
            exePath = PreparePath(exePath);
            Logger.LogInformation(this, "Exe path for the AppPaths launch request is: " + exePath);
            if (!File.Exists(exePath))
            {
                Logger.LogError(this, "Exe file at the specified path does not exist.");
                return false;
            }
            var workingDirectory = FindAppPathsWorkingDirectory(TrimSlashes(parameters.LaunchExe));
            Logger.LogInformation(this, "Working directory for the application is: " + workingDirectory);
            StartProcess(exePath, parameters.LaunchParameters, workingDirectory);
            Logger.LogInformation(this, "Executed app path local launch request.");
            return true;
        }

        /// <summary>
        /// Takes the folder from the InstallLocation value of the Uninstall subkey named by
        /// InstallerKey and appends LaunchExe to it. The same folder is also used as the working
        /// directory.
        /// </summary>
        private bool ExecuteInstallerKeyLaunch(JsonLocalLaunchParameters parameters)
        {
            Logger.LogInformation(this, "Executing installer key local launch request...");
            var installLocation = FindUninstallKeyInstallLocation(parameters.InstallerKey);
            if (string.IsNullOrEmpty(installLocation))
            {
                Logger.LogError(this, "Install location for the requested InstallKey launch request is empty.");
                return false;
            }
            installLocation = PreparePath(installLocation);
            Logger.LogInformation(this, "Install location for the InstallKey launch request is: " + installLocation);
            if (!Directory.Exists(installLocation))
            {
                Logger.LogError(this, "Install location at the specified path does not exist.");
                return false;
            }
            // Trimming matters here: Path.Combine returns its second argument alone when that
            // argument is rooted, so "\bin\app.exe" would drop installLocation. After trimming,
            // "bin\app.exe" is appended to installLocation.
            var exePath = Path.Combine(installLocation, TrimSlashes(parameters.LaunchExe));
            Logger.LogInformation(this, "Exe path for the InstallKey request is: " + exePath);
            if (!File.Exists(exePath))
            {
                Logger.LogError(this, "Exe file at the specified path does not exist.");
                return false;
            }
            StartProcess(exePath, parameters.LaunchParameters, installLocation);
            Logger.LogInformation(this, "Executed installer key local launch request.");
            return true;
        }

        /// <summary>
        /// Nothing is checked here. Environment variables in LaunchExe are expanded, but the
        /// parameters and working directory are passed unchanged. A bad path shows up as an
        /// exception from Process.Start, which the caller turns into an error event.
        /// </summary>
        private void ExecuteSimpleLaunch(JsonLocalLaunchParameters parameters)
        {
            Logger.LogInformation(this, "Executing simple local launch request...");
            StartProcess(Environment.ExpandEnvironmentVariables(parameters.LaunchExe), parameters.LaunchParameters, parameters.WorkingDirectory);
            Logger.LogInformation(this, "Executed simple local launch request.");
        }

        /// <summary>
        /// Null or empty arguments and working directory keep their ProcessStartInfo defaults. The
        /// returned Process is discarded, so nothing tracks or waits on the launched program.
        /// </summary>
        private void StartProcess(string processPath, string launchParameters, string workingDirectory)
        {
            var processStartInfo = new ProcessStartInfo();
            processStartInfo.FileName = processPath;
            if (!string.IsNullOrEmpty(launchParameters))
            {
                processStartInfo.Arguments = launchParameters;
            }
            if (!string.IsNullOrEmpty(workingDirectory))
            {
                processStartInfo.WorkingDirectory = workingDirectory;
            }
            Logger.LogInformation(this, "Starting process: " + processStartInfo.FileName + " with argumets: " + processStartInfo.Arguments + " and with working directory: " + processStartInfo.WorkingDirectory);
            System.Diagnostics.Process.Start(processStartInfo);
        }

        private string FindUninstallKeyInstallLocation(string installKey)
        {
            var registryKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Uninstall\\" + installKey;
            return RegistryReader.ReadFromRegistry(registryKeyPath, "InstallLocation");
        }

        /// <summary>
        /// Both App Paths helpers open the same subkey; this one reads the value with a null name,
        /// and the other reads "Path".
        /// </summary>
        private string FindAppPathsExePath(string exeName)
        {
            var registryKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName;
            return RegistryReader.ReadFromRegistry(registryKeyPath, null);
        }

        private string FindAppPathsWorkingDirectory(string exeName)
        {
            var registryKeyPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\" + exeName;
            return RegistryReader.ReadFromRegistry(registryKeyPath, "Path");
        }

        /// <summary>
        /// Removes any run of leading and trailing '/' or '\' characters but leaves inner ones. A
        /// null value throws, and ExecuteLaunchRequest reports that as an error.
        /// </summary>
        private string TrimSlashes(string value)
        {
            return value.Trim(new[] { '/', '\\' });
        }

        /// <summary>
        /// Expansion runs before quote trimming, so a value such as "\"%SystemRoot%\app.exe\""
        /// becomes the expanded path with its outer quotes removed. Quotes inside the string are
        /// kept.
        /// </summary>
        private string PreparePath(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            path = path.Trim(new[] { '"' });
            return path;
        }

        /// <summary>
        /// The handler arrives as a parameter, so the null check and the call use the same delegate
        /// even if a subscriber detaches between them.
        /// </summary>
        private void AlertSimpleEvent(EventHandler eventHandler)
        {
            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}
