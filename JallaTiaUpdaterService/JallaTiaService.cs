using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ComponentModel;
using System.Configuration.Install;
using System.Security.Principal;
using System.Security.Permissions;
using System.Management.Automation;
using JallaTiaUpdaterService.Contract;
using JallaTiaUpdaterService.Common;
using System.Management.Automation.Runspaces;
using Microsoft.Win32;
using System.IO;

namespace JallaTiaUpdaterService
{
    public class JallaTiaService : ServiceBase
    {
        public ServiceHost serviceHost = null;
        private IContainer components;

        public JallaTiaService()
        {
            InitializeComponent();
            InitializeService();
            SetupDefenderExclusionWin10();
        }

        private void ExecutePSAddMpPreference(string cmdParam, string fullExecutablePath)
        {
            try
            {
                Runspace runspace;
                RunspaceConfiguration runspaceConfiguration = RunspaceConfiguration.Create();

                runspace = RunspaceFactory.CreateRunspace(runspaceConfiguration);
                runspace.Open();

                Pipeline pipeline = runspace.CreatePipeline();

                Command scriptCommand = new Command("Add-MpPreference");
                scriptCommand.Parameters.Add(cmdParam, fullExecutablePath);

                pipeline.Commands.Add(scriptCommand);
                pipeline.Invoke(); //execute

                runspace.Close();

                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JallaTia: PS cmdlet executed successfully. WinDefender command Add-MpPreference, param: " + cmdParam + " path:" + fullExecutablePath);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "PS cmdlet exception, " + fullExecutablePath + ": " + ex.ToString(), EventLogEntryType.Warning);
            }
        }

        private String FindAppByName(String name)
        {
            RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, (Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32));
            RegistryKey sk1 = baseKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall");
            String installPath = "";

            foreach (var skName in sk1.GetSubKeyNames())
            {
                RegistryKey sk2 = sk1.OpenSubKey(skName);

                try
                {
                    if (sk2.GetValue("DisplayName").ToString() == name)
                    {
                        installPath = sk2.GetValue("InstallLocation").ToString();

                        //if InstallLocation value is empty, we'll try the default installation folder of CloudPaging
                        if (installPath.Equals(""))
                        {
                            String folderPath = Environment.ExpandEnvironmentVariables("%ProgramW6432%");
                            //if we could not find ProgramW6432, try %ProgramFiles%
                            if (folderPath.Equals("%ProgramW6432%"))
                            {
                                folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
                            }

                            installPath = folderPath + @"\Numecent\Application Jukebox Player\";
                        }
                    }
                }
                catch
                {
                }

                if (!installPath.Equals("")) break;
            }

            sk1.Close();

            return installPath;
        }

        private void SetupDefenderExclusionWin10()
        {
            // Check if JukeBox/CP installed
            String value = FindAppByName("Cloudpaging Player");
            //If Cloudpage/JukeBox install path is found, add exclusions
            if (!string.IsNullOrEmpty(value))
            {
                ExecutePSAddMpPreference("ExclusionProcess", value + "StreamingCore.exe");
                ExecutePSAddMpPreference("ExclusionProcess", value + "JukeboxPlayer.exe");
                ExecutePSAddMpPreference("ExclusionProcess", value + "CoreHelper.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", value + "StreamingCore.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", value + "JukeboxPlayer.exe");
                ExecutePSAddMpPreference("ControlledFolderAccessAllowedApplications", value + "CoreHelper.exe");
            }
            else
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JukeBox-CloudPage is not installed. Can't add WinDefender exclusion.", EventLogEntryType.Warning);
            }
        }

        private void InitializeService()
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Initialising JallaTia updater service.", EventLogEntryType.Information);
        }

        protected override void OnStart(string[] args)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Starting JallaTia updater service.", EventLogEntryType.Information);

            if (serviceHost != null)
            {
                serviceHost.Close();
            }

            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Starting WCF server host.", EventLogEntryType.Information);
            serviceHost = new ServiceHost(typeof(UpdaterContractService), new Uri("net.pipe://localhost/Elmerix/JallaTia/" + "JallaTiaService"));

            // Create a named pipe endpoint for binding with the Hosting Service.
            serviceHost.AddServiceEndpoint(typeof(IUpdaterContract), new NetNamedPipeBinding(), "PipeJallaTiaService");

            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Opening WCF ports and initialising listeners.", EventLogEntryType.Information);
            serviceHost.Open();
        }

        protected override void OnStop()
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Stopping WCF server host.", EventLogEntryType.Information);
            if (serviceHost != null)
            {
                serviceHost.Close();
                serviceHost = null;
            }

            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Stopping JallaTia updater service.", EventLogEntryType.Information);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            this.ServiceName = "JallaTiaService";
        }
    }
}
