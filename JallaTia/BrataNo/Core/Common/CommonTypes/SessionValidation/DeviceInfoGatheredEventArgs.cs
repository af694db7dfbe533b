/*
 * Event data pairing a virtual launch request with device information; both stay null until set.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Common.CommonTypes.SessionValidation
{
    public class DeviceInfoGatheredEventArgs : EventArgs
    {
        public JsonVirtualLaunchRequest Request { get; set; }
        public JsonDeviceInfo DeviceInfo { get; set; } 
    }
}
