/*
 * Contract for managing the launcher. Callers can ask whether it is installed and whether it is up
 * to date, and can install or update it from JsonUpgradeAppData. Install, progress and update
 * events carry typed event args, while the error and installing-or-updating events are plain.
 */
using System;
using BrataNo.Core.Common.CommonTypes.Launcher;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface ILauncherService
    {
        event EventHandler<LauncherInstalledEventArgs> LauncherInstalled;
        event EventHandler LauncherInstallationError;
        event EventHandler LauncherInstallingOrUpdating;
        event EventHandler<LauncherInstallationProgressChangeEventArgs> LauncherInstallationProgressChange;
        event EventHandler<LauncherUpdatedEventArgs> LauncherUpdated;

        void InstallLauncher(JsonUpgradeAppData versioningData);

        void UpdateLauncher(JsonUpgradeAppData versioningData);

        bool IsLauncherInstalled();

        /// <summary>
        /// Takes the same JsonUpgradeAppData type as InstallLauncher and UpdateLauncher.
        /// </summary>
        bool IsUpToDate(JsonUpgradeAppData versioningData);
    }
}
