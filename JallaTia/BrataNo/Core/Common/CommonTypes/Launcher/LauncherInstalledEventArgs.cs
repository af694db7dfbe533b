/*
 * Event data for a finished launcher install, with flags for running an update or restarting, plus
 * versioning data.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;


namespace BrataNo.Core.Common.CommonTypes.Launcher

{
    public class LauncherInstalledEventArgs : EventArgs
    {
        public bool ToExecuteUpdate { get; set; }
        public JsonUpgradeAppData VersioningData { get; set; }
        public bool ToRestart { get; set; }
    }
}
