/*
 * Event data holding one settable text describing the current installation state.
 */
using System;

namespace BrataNo.Core.Common.CommonTypes.Launcher

{
    public class LauncherInstallationProgressChangeEventArgs : EventArgs
    {
        public string InstallationState { get; set; }
    }
}
