/*
 * Event data holding a validation URI together with validation request data; both are settable.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Common.CommonTypes.SessionValidation
{
    public class SessionValidationEventArgs : EventArgs
    {
        public Uri ValidationUri { get; set; }
        public JsonValidationDataRequest ValidationData { get; set; }
    }
}
