/*
 * Event data bundling a virtual launch request, a launch dependency, device information, a token
 * file path and an application GUID; every property is settable and starts unset.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.CommonTypes.DataRequest
{
    public class TokenFileDownloadedEventArgs: EventArgs
    {
        public JsonVirtualLaunchRequest Request { get; set; }
        public JsonLaunchDependency Dependency { get; set; }
        public string TokenFilePath { get; set; }
        public string ApplicationGuid { get; set; }
        public JsonDeviceInfo DeviceInfo { get; set; }
    }
}
