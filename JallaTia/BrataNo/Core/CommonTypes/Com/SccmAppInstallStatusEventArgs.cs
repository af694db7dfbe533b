/*
 * Event data pairing launch parameters with an application status string, both fixed by the
 * constructor and read-only to other classes.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.CommonTypes.Com
{
    public class SccmAppInstallStatusEventArgs : EventArgs
    {
        public SccmAppInstallStatusEventArgs(JsonSccmLaunchParameters launchParameters, string applicationStatus)
        {
            LaunchParameters = launchParameters;
            ApplicationStatus = applicationStatus;
        }

        public JsonSccmLaunchParameters LaunchParameters { get; private set; }
        /// <summary>
        /// The constructor does not check this against the SccmAppInstallStatus constants, so any
        /// string, including null, is kept.
        /// </summary>
        public string ApplicationStatus { get; private set; }
    }
}
