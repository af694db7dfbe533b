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
        /// <summary>
        /// Backing delegates for the events below; they are only read and replaced through
        /// Interlocked.CompareExchange in the accessors, and nothing in this class raises them yet.
        /// </summary>
        private EventHandler<LauncherInstalledEventArgs> _launcherInstalled;
        private EventHandler<LauncherInstallationProgressChangeEventArgs> _launcherInstallationProgressChange;
        private EventHandler<LauncherUpdatedEventArgs> _launcherUpdated;
        private EventHandler _launcherInstallationError;
        private EventHandler _launcherInstallingOrUpdating;
        /// <summary>
        /// These two fields are never assigned; the constructor stores its arguments in the public
        /// properties instead.
        /// </summary>
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Settable from outside after construction, so the logger in use can be swapped at any
        /// time.
        /// </summary>
        public ILogger Logger { get; set; }
        public ConfigurationBuilder ConfigurationBuilder { get; set; }
        #endregion

        #region EVENTS
        public event EventHandler<LauncherInstalledEventArgs> LauncherInstalled
        {
            add
            {
                // Lock-free subscribe: snapshot the delegate, build the combined list, and publish
                // it only if the field still holds the snapshot; otherwise retry with the value
                // another thread stored, so concurrent subscriptions are never lost.
                EventHandler<LauncherInstalledEventArgs> handler = _launcherInstalled;
                EventHandler<LauncherInstalledEventArgs> assumed;
                do
                {
                    assumed = handler;
                    // CompareExchange returns the field's value before the call; equality with the
                    // snapshot means the swap happened and the loop ends.
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstalled,
                        (EventHandler<LauncherInstalledEventArgs>) Delegate.Combine(assumed, value), assumed);
                } while (handler != assumed);
            }
            remove
            {
                // Same retry pattern as add; Delegate.Remove leaves the list unchanged when the
                // handler is not subscribed, and yields null when the last handler is removed.
                EventHandler<LauncherInstalledEventArgs> handler = _launcherInstalled;
                EventHandler<LauncherInstalledEventArgs> assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstalled,
                        (EventHandler<LauncherInstalledEventArgs>) Delegate.Remove(assumed, value), assumed);
                } while (handler != assumed);
            }
        }

        public event EventHandler<LauncherInstallationProgressChangeEventArgs> LauncherInstallationProgressChange
        {
            add
            {
                // Each event keeps its own backing field and its own compare-and-swap loop, so
                // subscriptions to different events never contend with each other.
                EventHandler<LauncherInstallationProgressChangeEventArgs> handler =
                    _launcherInstallationProgressChange;
                EventHandler<LauncherInstallationProgressChangeEventArgs> assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallationProgressChange,
                        (EventHandler<LauncherInstallationProgressChangeEventArgs>) Delegate.Combine(assumed, value),
                        assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<LauncherInstallationProgressChangeEventArgs> handler =
                    _launcherInstallationProgressChange;
                EventHandler<LauncherInstallationProgressChangeEventArgs> assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallationProgressChange,
                        (EventHandler<LauncherInstallationProgressChangeEventArgs>) Delegate.Remove(assumed, value),
                        assumed);
                } while (handler != assumed);
            }
        }

        public event EventHandler<LauncherUpdatedEventArgs> LauncherUpdated
        {
            add
            {
                EventHandler<LauncherUpdatedEventArgs> handler = _launcherUpdated;
                EventHandler<LauncherUpdatedEventArgs> assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherUpdated,
                        (EventHandler<LauncherUpdatedEventArgs>) Delegate.Combine(assumed, value), assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler<LauncherUpdatedEventArgs> handler = _launcherUpdated;
                EventHandler<LauncherUpdatedEventArgs> assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherUpdated,
                        (EventHandler<LauncherUpdatedEventArgs>) Delegate.Remove(assumed, value), assumed);
                } while (handler != assumed);
            }
        }

        public event EventHandler LauncherInstallationError
        {
            add
            {
                EventHandler handler = _launcherInstallationError;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallationError,
                        (EventHandler) Delegate.Combine(assumed, value), assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler handler = _launcherInstallationError;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallationError,
                        (EventHandler) Delegate.Remove(assumed, value), assumed);
                } while (handler != assumed);
            }
        }

        public event EventHandler LauncherInstallingOrUpdating
        {
            add
            {
                EventHandler handler = _launcherInstallingOrUpdating;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallingOrUpdating,
                        (EventHandler) Delegate.Combine(assumed, value), assumed);
                } while (handler != assumed);
            }
            remove
            {
                EventHandler handler = _launcherInstallingOrUpdating;
                EventHandler assumed;
                do
                {
                    assumed = handler;
                    handler = System.Threading.Interlocked.CompareExchange(ref _launcherInstallingOrUpdating,
                        (EventHandler) Delegate.Remove(assumed, value), assumed);
                } while (handler != assumed);
            }
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Initialize a new instance of SccmLauncherService.
        /// </summary>
        /// <param name="configuration">Configuration instance</param>
        /// <param name="logger">Logger instance</param>
        public SccmLauncherService(ConfigurationBuilder configuration, ILogger logger)
        {
            // Arguments are stored as given, without a null check; a null configuration or logger
            // is accepted here.
            ConfigurationBuilder = configuration;
            Logger = logger;
        }

        /// <summary>
        /// Does nothing: no download, no install, and no installed or progress event is raised.
        /// </summary>
        public void InstallLauncher(JsonUpgradeAppData versioningData)
        {

        }

        /// <summary>
        /// Does nothing, including raising no updated or error event.
        /// </summary>
        public void UpdateLauncher(JsonUpgradeAppData versioningData)
        {

        }

        public bool IsLauncherInstalled()
        {
            // Always false, so callers that branch on this will treat the launcher as absent on
            // every call.
            return false;
        }

        public bool IsUpToDate(JsonUpgradeAppData versioningData)
        {
            // Always false regardless of versioningData, which may be null since it is never read;
            // callers see the launcher as outdated every time.
            return false;
        }
        #endregion
    }
}
