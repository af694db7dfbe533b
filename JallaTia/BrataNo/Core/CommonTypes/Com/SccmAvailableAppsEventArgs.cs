/*
 * Event data carrying a list of available application names, set once through the constructor.
 */
using System;
using System.Collections.Generic;

namespace BrataNo.Core.CommonTypes.Com
{
    public class SccmAvailableAppsEventArgs : EventArgs
    {
        public SccmAvailableAppsEventArgs(List<string> availableApplications)
        {
            // Stores the caller's list reference, not a copy, so later changes to that list show
            // through here.
            AvailableApplications = availableApplications;
        }

        public List<string> AvailableApplications { get; private set; }
    }
}
