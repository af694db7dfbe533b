/*
 * Contract for Citrix support: it checks whether Citrix is installed, launches a resource from a
 * JsonCitrixLaunchRequest, and exposes success, error and progress events.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface ICitrixService
    {
        event EventHandler CitrixLaunchSuccess;
        event EventHandler CitrixLaunchError;
        event EventHandler CitrixLaunchProgress;

        bool IsCitrixInstalled();

        void LaunchCitrixResource(JsonCitrixLaunchRequest request);
    }
}
