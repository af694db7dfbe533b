/*
 * Contract for Parallels support, in two event groups: installation events
 * (installing-or-updating, success, error, needs restart, progress) and launch events (success,
 * error, progress). Methods check whether the launcher is installed and current, install or update
 * it from JsonUpgradeAppData, and launch a resource from a JsonParallelsRdpLaunchRequest.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface IParallelsService
    {
        event EventHandler ParallelsInstallingOrUpdating;
        event EventHandler ParallelsInstallationSuccess;
        event EventHandler ParallelsInstallationError;
        event EventHandler ParallelsInstallationNeedsRestart;
        event EventHandler ParallelsInstallationProgress;

        event EventHandler ParallelsLaunchSuccess;
        event EventHandler ParallelsLaunchError;
        event EventHandler ParallelsLaunchProgress;

        bool IsLauncherInstalled();

        bool IsUpToDate(JsonUpgradeAppData versioningData);

        void InstallOrUpdateLauncher(JsonUpgradeAppData ParallelsData);

        void LaunchParallelsResource(JsonParallelsRdpLaunchRequest request);
    }
}
