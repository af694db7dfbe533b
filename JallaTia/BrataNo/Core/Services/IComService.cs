/*
 * Contract for running a Cloudpaging virtual launch request, with events named for its stages and
 * for a launch error. Through IService it also carries the initialise and dispose calls.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;
using Services;

namespace BrataNo.Core.Services
{
    public interface IComService : IService
    {
        event EventHandler MainApplicationAdded;
        event EventHandler MachineInfoGathered;
        event EventHandler DependenciesLaunched;
        event EventHandler TokenFileDownloaded;
        event EventHandler LaunchError;

        void ExecuteCloudpagingLaunchRequest(JsonVirtualLaunchRequest request);
    }
}
