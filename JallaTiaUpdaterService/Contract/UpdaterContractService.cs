using System.Diagnostics;
using JallaTiaUpdaterService.Manager;
using JallaTiaUpdaterService.Common;
using System;
using System.Reflection;

namespace JallaTiaUpdaterService.Contract
{
    class UpdaterContractService : IUpdaterContract
    {
        public int InstallPlayer(string installPath)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to start jukebox installation process.", EventLogEntryType.Information);
            InstallManager installManager = new InstallManager();
            return installManager.InstallLauncher(installPath);
        }

        public int UpdatePlayer(string installPath)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to start jukebox installation process.", EventLogEntryType.Information);
            InstallManager installManager = new InstallManager();
            return installManager.UpdateLauncher(installPath);
        }

        public void UpdateVersion(string version)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to update JallaTia version registry values.", EventLogEntryType.Information);
            RegistryManager registryManager = new RegistryManager();
            registryManager.UpdateVersion(version);
        }

        public int InstallFilePackage(string packageFolder, string installationFolder)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to install file package.", EventLogEntryType.Information);
            FileManager installManager = new FileManager();
            return installManager.InstallFiles(packageFolder, installationFolder);
        }

        public bool SaveInstitutionIdAndUrl(string institutionId, string url)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to write institution ID registry value.", EventLogEntryType.Information);

            RegistryManager registryManager = new RegistryManager();

            String aidFromRegistry = registryManager.ReadInstitutionId();
            if (String.IsNullOrEmpty(aidFromRegistry) || 
                (!String.IsNullOrEmpty(institutionId) && !aidFromRegistry.Equals(institutionId)))
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Updating institution ID registry value.", EventLogEntryType.Information);

                if (registryManager.SaveInstitutionId(institutionId))
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Updated institution ID registry value. Invalidate base url.", EventLogEntryType.Information);
                    registryManager.SaveBaseUrl(url);
                    return true;
                }
                else
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Failed to change institution ID. Do not change base url.", EventLogEntryType.Information);
                    return false;
                }
            }
            else
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Old institution ID: " + aidFromRegistry + "new institution ID: " + institutionId +" Do nothing.", EventLogEntryType.Information);
                return false;
            }
        }

        public bool SaveBaseUrl(string value)
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to write base url registry value.", EventLogEntryType.Information);

            RegistryManager registryManager = new RegistryManager();
            string valueToSave = value;
            if (value == null)
            {
                valueToSave = string.Empty;
            }
            return registryManager.SaveBaseUrl(valueToSave);
        }

        public string GetServiceVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public int UninstallUpgradeApp()
        {
            InstallManager installManager = new InstallManager();
            return installManager.UninstallUpgradeApp();
        }
        public int InstallVmware(string installPath)
        {
            InstallManager installManager = new InstallManager();
            return installManager.InstallVmware(installPath);
        }

        public bool GenerateAndSaveGuid()
        {
            Guid guid = Guid.NewGuid();
            string id = guid.ToString();
            RegistryManager registryManager = new RegistryManager();
            return registryManager.SaveWindowsId(id);
        }

        public int InstallParallels(string installPath)
        {
            InstallManager installManager = new InstallManager();
            return installManager.InstallParallels(installPath);
        }

        public bool KillAllAuthManSvr()
        {
            try
            {
                Process[] pname = Process.GetProcessesByName("AuthManSvr");
                foreach (var item in pname)
                {
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Shutting down AuthManSvr process.", EventLogEntryType.Information);
                    item.Kill();
                    item.WaitForExit();
                    EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Process AuthManSvr closed.", EventLogEntryType.Information);
                }
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Error shutting down AuthManSvr processes" + ex.Message, EventLogEntryType.Error);
                return false;
            }

            return true;
        }

        public bool SetUpCitrixRegistry()
        {
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Attempting to write Citrix registry values.", EventLogEntryType.Information);
            try
            {
                var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software", true);
                key = key.OpenSubKey("Citrix", true);
                key = key.OpenSubKey("Dazzle", true);
                key.SetValue("InitialRefreshMinMs", "1");
                key.SetValue("InitialRefreshMaxMs", "1");
                key.Close();
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Error writting Citrix registry values." + ex.Message, EventLogEntryType.Error);
                return false;
            }
            EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "Citrix registry values written successfully.");
            return true;
        }
    }
}
