/*
 * Prepares and cleans up the machine around installing the main application. Before install it
 * stops and removes the old Windows service and ends running copies of the main and updater
 * programs. Install then adds the main executable to the Windows Firewall authorized applications
 * of the current profile. Uninstall deletes leftover .tmp files, runs the base uninstall, then
 * ends the two programs. For the .tmp cleanup the folder comes from the InstallDir registry value,
 * falling back to the folder of the installer assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Security.Permissions;
using System.ServiceProcess;
using Microsoft.Win32;

namespace InstallerTools
{
    [RunInstaller(true)]
    public class MainProcessRegistration : Installer
    {

        /// <summary>
        /// Process name without extension, as Process.GetProcessesByName expects; S2_PROCESS adds
        /// .exe to build the firewall path.
        /// </summary>
        private static string S2_PROCESS_NAME
        {
            get { return "JallaTia"; }
        }

        private static string S2_UPDATER_NAME
        {
            get { return "JallaTiaUpdater"; }
        }

        private static string S2_PROCESS
        {
            get { return S2_PROCESS_NAME + ".exe"; }
        }

        private static string CLSID_FIREWALL_MANAGER
        {
            get { return "{304CE942-6E39-40D8-943A-B913C40C9CD4}"; }
        }

        private static string PROGID_AUTHORIZED_APPLICATION
        {
            get { return "HNetCfg.FwAuthorizedApplication"; }
        }


        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // The assemblypath context parameter is the full path of the installer assembly, so
            // its directory is where the main executable is looked for.
            string installPath = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
            // Any scope and any IP version are allowed; a failure is swallowed inside
            // AuthorizeApplication, so the install continues without the firewall entry.
            AuthorizeApplication(S2_PROCESS_NAME, Path.Combine(installPath, S2_PROCESS), NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_ANY);
        }

        [SecurityPermission(SecurityAction.Demand)]
        public override void Uninstall(IDictionary savedState)
        {
            this.RemoveExistingTmpFiles();
            base.Uninstall(savedState);

            // The two programs are ended after the base uninstall; KillRunningApp ignores failures
            // per process, so a copy that cannot be ended does not abort uninstall.
            KillRunningApp(S2_PROCESS_NAME);
            KillRunningApp(S2_UPDATER_NAME);
        }

        private void RemoveExistingTmpFiles()
        {
            try
            {
                // The lookup returns null when the key or value is missing or the read fails,
                // which triggers the fallback below.
                var directory = this.GetRegistryProperty("InstallDir");

                if (string.IsNullOrEmpty(directory))
                {
                    directory = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
                }
                
                // Only the top folder is searched, not subfolders; each delete has its own try so
                // one locked file does not stop the rest, and the outer catch covers a missing or
                // unreadable folder.
                var files = Directory.EnumerateFiles(directory, "*.tmp");

                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            catch (Exception)
            {              
            }
        }

        public string GetRegistryProperty(string property)
        {
            try
            {
                // The view follows the operating system's bitness, so on 64-bit Windows the 64-bit
                // registry is read even from a 32-bit process instead of the redirected node.
                var registryView =
                    Environment.Is64BitOperatingSystem == true
                    ? RegistryView.Registry64
                    : RegistryView.Registry32;

                using (var registryBase = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
                using (var s2 = registryBase.OpenSubKey(@"Software\Elmerix"))
                {
                    if (s2 != null)
                    { 
                        var value = s2.GetValue(property);

                        if (value != null)
                        {
                            return value.ToString();
                        }
                    }
                }
            }
            catch (Exception) { }

            // Null means the value is absent or could not be read; RemoveExistingTmpFiles treats
            // it like an empty string.
            return null;
        }

        protected override void OnBeforeInstall(IDictionary savedState)
        {
            base.OnBeforeInstall(savedState);

            try
            {
                using ServiceController serv = new ServiceController("JallaTiaService");
                if (serv.Status != ServiceControllerStatus.Stopped)
                {
                    serv.Stop();
                    // Waits up to 50 seconds; if the service has not stopped by then,
                    // WaitForStatus throws and the service is not uninstalled.
                    serv.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, 0, 50));
                }

                // A ServiceInstaller given only the service name and the current context is used
                // just to remove the service registration.
                ServiceInstaller service = new ServiceInstaller();
                service.Context = Context;
                service.ServiceName = "JallaTiaService";
                service.Uninstall(null);
            }
            catch (Exception) { }

            try
            {
                // Kept in a try separate from the service block so the programs are still ended
                // when the service step fails.
                KillRunningApp(S2_PROCESS_NAME);
                KillRunningApp(S2_UPDATER_NAME);
            }
            catch (Exception) { }

        }

        private bool AuthorizeApplication(string title, string applicationPath, NET_FW_SCOPE_ scope, NET_FW_IP_VERSION_ ipVersion)
        {
            try
            {
                // The COM object is created from its ProgID and filled in first; Add then
                // registers it in the firewall profile that is active now.
                Type type = Type.GetTypeFromProgID(PROGID_AUTHORIZED_APPLICATION);
                INetFwAuthorizedApplication auth =
                  Activator.CreateInstance(type) as INetFwAuthorizedApplication;
                auth.Name = title;
                auth.ProcessImageFileName = applicationPath;
                auth.Scope = scope;
                auth.IpVersion = ipVersion;
                auth.Enabled = true;

                INetFwMgr mgr = GetFirewallManager();
                mgr.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(auth);
            }
            catch (Exception)
            {
                // Any COM or cast failure ends here as false, including the null reference that
                // follows when an as cast yields null.
                return false;
            }

            return true;
        }

        private static INetFwMgr GetFirewallManager()
        {
            Type objectType = Type.GetTypeFromCLSID(
              new Guid(CLSID_FIREWALL_MANAGER));
            return Activator.CreateInstance(objectType) as INetFwMgr;
        }

        public static void KillRunningApp(string processName)
        {
            // Matching is by name without extension, so every running instance with that name is
            // returned.
            Process[] activeProcesses = Process.GetProcessesByName(processName);

            foreach (Process proc in activeProcesses)
            {
                try
                {
                    proc.Kill();

                    // Waits for each process to exit so its files are no longer in use when setup
                    // continues; a process that already exited or cannot be opened makes Kill
                    // throw and is skipped.
                    proc.WaitForExit();
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
