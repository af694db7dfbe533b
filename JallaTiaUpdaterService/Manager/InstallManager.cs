/*
 * Runs installers as child processes, waits for each one to exit, and turns the exit code into an
 * int result. Packages go through msiexec with no UI (/qn) and without letting msiexec reboot
 * (/norestart), and exit codes 0 and 3010 count as success. After a successful player install or
 * update, the player is found through its Uninstall registry entry so Windows Defender exclusions
 * can be added for its executables; an install also writes StreamingCore registry values first.
 * Exceptions are logged to the Event Log and become ProcessFailed. InstallLauncher and
 * UpdateLauncher return any other exit code unchanged, while the remaining installers turn it into
 * ProcessFailed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Management.Automation.Runspaces;
using Microsoft.Win32;
using JallaTiaUpdaterService.Common;
using JallaTiaUpdaterService.RegistryAccess;

namespace JallaTiaUpdaterService.Manager
{
    public class InstallManager
    {
        /// <summary>
        /// Result -101, returned when starting or awaiting a process throws. UninstallUpgradeApp,
        /// StartInstallationProcess and StartMsiInstallationProcess also return it for any exit
        /// code other than 0 or 3010.
        /// </summary>
        public static int ProcessFailed => -101;


        /// <summary>
        ///     Method to install Jukebox player and then set registry keys relevant to Win10.
        /// </summary>
        /// <param name="installPath">Path to the player installer package</param>
        public int InstallLauncher(string installPath)
        {
            // An exception thrown after msiexec has already succeeded, for example while locating
            // the install folder for the Defender step, also ends in the catch below and yields
            // ProcessFailed instead of the exit code.
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Running msiexec...",
                    EventLogEntryType.Information);

                // using var disposes the Process when the try block ends, after ExitCode has been
                // read for the return value.
                using var processInstallerRunner = new Process();
                processInstallerRunner.StartInfo.FileName = "msiexec.exe";

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Running install package : " + installPath,
                    EventLogEntryType.Information);
                // Quotes are removed before the path is wrapped in a single pair, so an input of
                // "C:\p.msi" with its own quotes still produces /i "C:\p.msi" and not doubled
                // quotes.
                processInstallerRunner.StartInfo.Arguments = "/i \"" + StripQuotes(installPath) + "\" /qn /norestart";

                processInstallerRunner.Start();
                // Blocks with no timeout until msiexec exits; ExitCode can only be read after the
                // process has ended.
                processInstallerRunner.WaitForExit();
                // On exit code 0 the StreamingCore registry values are written before the Defender
                // exclusions are added.
                if (processInstallerRunner.ExitCode == 0)
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec successfully completed installation.", EventLogEntryType.Information);

                    // Setup registry key required in executing (Jukebox) setup on win10                    
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "Writing registry keys for Jukebox player.",
                        EventLogEntryType.Information);

                    SetupJukeboxRegistryConfiguration();
                    SetupDefenderExclusionWin10();
                }
                else if (processInstallerRunner.ExitCode == 3010)
                {
                    // 3010 is msiexec's code for success with a reboot required, so it runs the
                    // same post-install steps as 0.
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec successfully completed installation, but restart is required.",
                        EventLogEntryType.Information);
                    SetupJukeboxRegistryConfiguration();
                    SetupDefenderExclusionWin10();
                }
                else
                {
                    // Any other code is logged at Information level and returned unchanged, so the
                    // caller sees the raw msiexec code rather than ProcessFailed.
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec failed to complete installation. Error code is: " +
                        processInstallerRunner.ExitCode, EventLogEntryType.Information);
                }
                return processInstallerRunner.ExitCode;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while running msiexec to update Jukebox player. " + e,
                    EventLogEntryType.Error);
                return ProcessFailed;
            }
        }

        /// <summary>
        /// Reinstalls the package over an existing installation and returns the exit code under the
        /// same rules as InstallLauncher. Only the Defender exclusions are redone afterwards; the
        /// StreamingCore registry values are not rewritten.
        /// </summary>
        public int UpdateLauncher(string installPath)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Running msiexec...",
                    EventLogEntryType.Information);

                using var processInstallerRunner = new Process();
                processInstallerRunner.StartInfo.FileName = "msiexec.exe";
                // REINSTALL=ALL selects every feature, and REINSTALLMODE=vamus recaches the
                // package, reinstalls all files, rewrites machine and user registry entries and
                // overwrites shortcuts.
                processInstallerRunner.StartInfo.Arguments =
                    "/i \"" + StripQuotes(installPath) + "\" /qn /norestart REINSTALL=ALL REINSTALLMODE=vamus";

                processInstallerRunner.Start();
                processInstallerRunner.WaitForExit();

                if (processInstallerRunner.ExitCode == 0)
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec successfully completed updating.", EventLogEntryType.Information);

                    SetupDefenderExclusionWin10();
                }
                else if (processInstallerRunner.ExitCode == 3010)
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec successfully completed updating, but restart is required.",
                        EventLogEntryType.Information);
                    SetupDefenderExclusionWin10();
                }
                else
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                        "msiexec failed to complete the update. Error code is: " +
                        processInstallerRunner.ExitCode, EventLogEntryType.Information);
                }
                return processInstallerRunner.ExitCode;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while running msiexec to update Jukebox player." + e,
                    EventLogEntryType.Error);
                return ProcessFailed;
            }
        }

        /// <summary>
        /// Silently removes the product with the fixed product code through msiexec /x, without
        /// letting it reboot.
        /// </summary>
        public int UninstallUpgradeApp()
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Started uninstalling upgrade app.", EventLogEntryType.Information);

                using var processInstallerRunner = new Process();
                processInstallerRunner.StartInfo.FileName = "msiexec.exe";
                processInstallerRunner.StartInfo.Arguments =
                    "/x {F1D62F0B-9AD0-4FF7-9511-12BDF5FD7F9D} /qn /norestart";

                processInstallerRunner.Start();
                processInstallerRunner.WaitForExit();

                int exitCode = processInstallerRunner.ExitCode;

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Uninstall exit code is: " + exitCode, EventLogEntryType.Information);

                // Only 0 and 3010 pass through. Any other code, for example 1605, falls out of the
                // switch and becomes -101.
                switch (exitCode)
                {
                    case 0:
                    case 3010:
                        return processInstallerRunner.ExitCode;
                }
                return ProcessFailed;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE,
                    "Exception caught while running msiexec to update Jukebox player." + e,
                    EventLogEntryType.Error);
                return ProcessFailed;
            }
        }

        /// <summary>
        ///     Method to install VMware.
        /// </summary>
        public int InstallVmware(string installerPath)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Installing VMware client.",
                EventLogEntryType.Information);

            // Runs the installer executable directly instead of through msiexec. The escaped inner
            // quotes keep " /qn REBOOT=ReallySuppress" together as one token after /v, so those
            // MSI options reach the installer as a single argument.
            return StartInstallationProcess(installerPath, "/silent /norestart /s /v\" /qn REBOOT=ReallySuppress\"");
        }

        /// <summary>
        ///     Method to install Parallels client.
        /// </summary>
        public int InstallParallels(string installerPath)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Installing Parallels client.",
                EventLogEntryType.Information);

            // Takes the same silent msiexec /i path as InstallLauncher but skips the registry and
            // Defender steps, and maps unaccepted exit codes to ProcessFailed.
            return StartMsiInstallationProcess(installerPath);
        }

        /// <summary>
        /// Starts installerPath itself with the given arguments and waits for it to exit. Returns 0
        /// or 3010 unchanged, and ProcessFailed for any other exit code or any exception. The
        /// exit-code log line names VMware, which matches its only caller in this class,
        /// InstallVmware.
        /// </summary>
        private int StartInstallationProcess(string installerPath, string arguments)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Starting process at location: " + installerPath + " with arguments: " + arguments,
                    EventLogEntryType.Information);

                using var processInstallerRunner = new Process();
                processInstallerRunner.StartInfo.FileName = installerPath;
                processInstallerRunner.StartInfo.Arguments = arguments;
                // With UseShellExecute false the file is started directly without shell file
                // associations, so installerPath must name an executable. Unlike the msiexec
                // paths, quotes are not stripped from it here.
                processInstallerRunner.StartInfo.UseShellExecute = false;

                processInstallerRunner.Start();
                processInstallerRunner.WaitForExit();
                int exitCode = processInstallerRunner.ExitCode;

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "VMware installation exit code is: " + exitCode, EventLogEntryType.Information);

                switch (exitCode)
                {
                    case 0:
                    case 3010:
                        return exitCode;
                }
                return ProcessFailed;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Exception caught while running installation." + e,
                    EventLogEntryType.Error);
                return ProcessFailed;
            }
        }

        /// <summary>
        /// Installs an .msi silently via msiexec /i and returns 0 or 3010 unchanged. Every other
        /// outcome returns ProcessFailed, with no post-install steps.
        /// </summary>
        private int StartMsiInstallationProcess(string installerPath)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Running msiexec...", EventLogEntryType.Information);

                using var processInstallerRunner = new Process();
                processInstallerRunner.StartInfo.FileName = "msiexec.exe";

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Running install package : " + installerPath,
                    EventLogEntryType.Information);
                processInstallerRunner.StartInfo.Arguments = "/i \"" + StripQuotes(installerPath) + "\" /qn /norestart";

                processInstallerRunner.Start();
                processInstallerRunner.WaitForExit();
                int exitCode = processInstallerRunner.ExitCode;

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Msi installation exit code is: " + exitCode,
                    EventLogEntryType.Information);

                switch (exitCode)
                {
                    case 0:
                    case 3010:
                        return exitCode;
                }
                return ProcessFailed;
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Exception caught while running msi installation." + e,
                    EventLogEntryType.Error);
                return ProcessFailed;
            }
        }

        /// <summary>
        /// Removes every double quote, so "C:\a b.msi" with its quotes becomes C:\a b.msi. A null
        /// path stays null, and concatenation then leaves an empty path between the argument
        /// quotes.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value?.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Returns the install folder of the first Uninstall entry whose DisplayName equals name
        /// exactly, or "" when no entry matches. If the matching entry has an empty
        /// InstallLocation, it falls back to a fixed folder under Program Files that ends in a
        /// backslash. Callers append file names directly to the result.
        /// </summary>
        private string FindAppByName(string name)
        {
            // The 64-bit view on 64-bit Windows makes a 32-bit process read the native Uninstall
            // key rather than the WOW6432Node copy.
            RegistryKey localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            // OpenSubKey returns null when the key is absent. The loop below then throws, and the
            // exception reaches the try in InstallLauncher or UpdateLauncher.
            RegistryKey key = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            var installPath = "";
            foreach (var keyName in key.GetSubKeyNames())
            {                
                using var subkey = key.OpenSubKey(keyName);
                try
                {
                    // An entry without DisplayName makes GetValue return null, so ToString throws
                    // and the empty catch skips that entry.
                    if (subkey.GetValue("DisplayName").ToString() == name)
                    {
                        installPath = subkey.GetValue("InstallLocation", "").ToString();

                        if (installPath.Equals(""))
                        {
                            // %ProgramW6432% expands to the 64-bit Program Files folder.
                            // ExpandEnvironmentVariables leaves the text unchanged when the
                            // variable is undefined, which the next check detects.
                            string windowsProgramFilesSetting = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
                            
                            // On 32-bit systems this property is unavailable so use Environment.SpecialFolder.
                            if (windowsProgramFilesSetting.Equals("%ProgramW6432%"))
                            {
                                windowsProgramFilesSetting = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                            }

                            installPath = windowsProgramFilesSetting + "\\Numecent\\Application Jukebox Player\\";
                        }
                    }
                }
                catch
                {                   
                }

                // A match always leaves a non-empty path because of the fallback, so a non-empty
                // installPath ends the search at the first match.
                if (!installPath.Equals(""))
                {
                    break;
                }
            }
            key.Close();
            localKey.Close();
            
            return installPath;
        }

        /// <summary>
        /// Runs the Defender cmdlet Add-MpPreference in an in-process PowerShell runspace with one
        /// named parameter, for example ExclusionProcess set to an executable path. Exceptions are
        /// logged as warnings and swallowed, so one failed call doesn't stop the ones after it. The
        /// success message is logged whenever Invoke returns without throwing.
        /// </summary>
        private void ExecutePSAddMpPreference(string cmdParam, string fullExecutablePath)
        {
            try
            {
                var runspaceConfiguration = RunspaceConfiguration.Create();
                using var runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                var pipeline = runspace.CreatePipeline();

                var cmdlet = new Command("Add-MpPreference");
                // cmdParam is the parameter name without a leading dash, bound here to the path as
                // its value.
                cmdlet.Parameters.Add(cmdParam, fullExecutablePath);
                pipeline.Commands.Add(cmdlet);

                pipeline.Invoke();
                runspace.Close();

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Installmanager: PS cmdlet executed successfully. WinDefender command Add-MpPreference, param: " + cmdParam + " path:" + fullExecutablePath);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "PS cmdlet exception, " + fullExecutablePath + ": " + e,
                    EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Finds the player by its DisplayName and adds three executables twice each, first as
        /// Defender process exclusions and then as Controlled Folder Access allowed applications,
        /// for six independent cmdlet runs. If nothing is found, it only logs a warning.
        /// </summary>
        private void SetupDefenderExclusionWin10()
        {
            var installLoc = FindAppByName("Cloudpaging Player");
            if (!String.IsNullOrEmpty(installLoc))
            {                
                // installLoc is concatenated directly with the file name, so it needs a trailing
                // separator like the one the Program Files fallback supplies.
                ExecutePSAddMpPreference("ExclusionProcess", installLoc + "StreamingCore.exe");
                ExecutePSAddMpPreference("ExclusionProcess", installLoc + "JukeboxPlayer.exe");
                ExecutePSAddMpPreference("ExclusionProcess", installLoc + "CoreHelper.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", installLoc + "StreamingCore.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", installLoc + "JukeboxPlayer.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", installLoc + "CoreHelper.exe");
            }
            else
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JukeBox-CloudPage is not installed. Can't add WinDefender exclusion.", EventLogEntryType.Warning);
            }
        }

        /// <summary>
        ///     Method to change disable local paging registry key to 1(disable)
        /// </summary>
        private void SetupJukeboxRegistryConfiguration()
        {
            // Writes DWORD 1 to three StreamingCore values in the native registry view.
            // RegistryWriter creates any missing keys and returns false instead of throwing, and
            // those results are not checked here.
            var rootKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                       Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
            RegistryWriter.WriteToRegistry(rootKey, RegistryConstants.StreamingCoreSettingsKey, RegistryConstants.StreamingCoreDisableLocalPagingProperty,
                0x00000001, RegistryValueKind.DWord);
            RegistryWriter.WriteToRegistry(rootKey, RegistryConstants.StreamingCoreAppEventKey, 
                RegistryConstants.StreamingCoreAllowLocalSystemProperty, 0x00000001, RegistryValueKind.DWord);
            RegistryWriter.WriteToRegistry(rootKey, RegistryConstants.StreamingCoreDriverKey, 
                RegistryConstants.StreamingCorePhysicalLayerModeProperty, 0x00000001, RegistryValueKind.DWord);
            rootKey.Close();
        }
    }
}
