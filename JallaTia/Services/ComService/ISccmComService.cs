/*
 * Contract for working with the SCCM client. It initialises and uninitialises the COM service,
 * checks that the client is active, installs an application, queries the available applications,
 * and checks whether an application is installed. Query results, install status, found
 * applications and errors are declared as events. Through IService it also carries a second
 * initialise and dispose pair.
 */
using System;
using BrataNo.Core.CommonTypes.Com;
using BrataNo.Core.Common.CommonTypes.Generic;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace Services.ComService
{
    public interface ISccmComService : IService
    {
        event EventHandler<SccmAvailableAppsEventArgs> AvailableApplicationsQueried;
        event EventHandler<SccmAppInstallStatusEventArgs> ApplicationInstalledChecked;
        event EventHandler SccmLaunchError;
        event EventHandler SccmGatheringDataError;
        event EventHandler<GenericEventArgs<string>> SccmFoundApplication;

        void InitialiseComService();

        void UninitialiseComService();

        bool SccmClientActive();

        void SccmInstallApplication(JsonSccmLaunchParameters launchParameters);

        void QueryAvailableApplications();

        void CheckApplicationInstalled(JsonSccmLaunchParameters launchParameters, bool checkUntilInstalled);
    }
}
