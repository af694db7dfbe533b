/*
 * Implements ILauncherService for SCCM setups, keeping the configuration and logger passed to the
 * constructor in public settable properties. The install and update methods return without acting,
 * and both status checks report false whatever they are given.
 */
using System;
using BrataNo.Core.Common.CommonTypes.Launcher;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Services.LauncherService
{
    /// <summary>
    /// The service to handle all situations to download, install and manage BrataNo Launcher 
    /// for the company that uses SCCM
    /// </summary>
    public class SccmLauncherService : ILauncherService
    {

        #region FIELDS
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;
        #endregion

        #region PROPERTIES
        public ILogger Logger { get; set; }
        public ConfigurationBuilder ConfigurationBuilder { get; set; }
        #endregion

        #region EVENTS
        public event EventHandler<LauncherInstalledEventArgs> LauncherInstalled;
        public event EventHandler<LauncherInstallationProgressChangeEventArgs> LauncherInstallationProgressChange;
        public event EventHandler<LauncherUpdatedEventArgs> LauncherUpdated;
        public event EventHandler LauncherInstallationError;
        public event EventHandler LauncherInstallingOrUpdating;
        #endregion

        #region METHODS
        /// <summary>
        /// Initialize a new instance of SccmLauncherService.
        /// </summary>
        /// <param name="configuration">Configuration instance</param>
        /// <param name="logger">Logger instance</param>
        public SccmLauncherService(ConfigurationBuilder configuration, ILogger logger)
        {
            // Stores the arguments without checking them, so a null configuration or logger is
            // kept as is and can later be replaced through the public setters.
            ConfigurationBuilder = configuration;
            Logger = logger;
        }

        /// <summary>
        /// The argument is not read, so null passes without error.
        /// </summary>
        public void InstallLauncher(JsonUpgradeAppData versioningData)
        {

        }

        public void UpdateLauncher(JsonUpgradeAppData versioningData)
        {

        }

        /// <summary>
        /// Returns false on every call.
        /// </summary>
        public bool IsLauncherInstalled()
        {
            return false;
        }

        /// <summary>
        /// Returns false for any versioningData, including null, because the argument is not read.
        /// </summary>
        public bool IsUpToDate(JsonUpgradeAppData versioningData)
        {
            return false;
        }
        #endregion
    }
}
