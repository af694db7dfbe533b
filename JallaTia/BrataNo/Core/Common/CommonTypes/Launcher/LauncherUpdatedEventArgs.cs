/*
 * Event data for a launcher update, carrying only a restart flag.
 */
using System;

namespace BrataNo.Core.Common.CommonTypes.Launcher

{
    public class LauncherUpdatedEventArgs : EventArgs
    {
        public bool ToRestart { get; set; }
    }
}
