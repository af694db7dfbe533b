/*
 * Contract for VMware support that mirrors the Parallels contract. It declares installation and
 * launch event groups, installed and up-to-date checks, install-or-update from JsonUpgradeAppData,
 * and a resource launch.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface IVmwareService
    {
        event EventHandler VmwareInstallingOrUpdating;
        event EventHandler VmwareInstallationSuccess;
        event EventHandler VmwareInstallationError;
        event EventHandler VmwareInstallationNeedsRestart;
        event EventHandler VmwareInstallationProgress;

        event EventHandler VmwareLaunchSuccess;
        event EventHandler VmwareLaunchError;
        event EventHandler VmwareLaunchProgress;

        bool IsLauncherInstalled();

        bool IsUpToDate(JsonUpgradeAppData versioningData);

        void InstallOrUpdateLauncher(JsonUpgradeAppData vmwareData);

        /// <summary>
        /// Takes a JsonProtocolLaunchRequest, whereas the Parallels launch takes a
        /// JsonParallelsRdpLaunchRequest.
        /// </summary>
        void LaunchVmwareResource(JsonProtocolLaunchRequest request);
    }
}
