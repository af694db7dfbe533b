/*
 * Contract for validating a session. ValidateSession takes the session id, a return URL, the SCCM
 * available applications as strings, and Citrix info, and returns a bool. Validation results and
 * gathered device info are also declared as events.
 */
using System;
using System.Collections.Generic;
using BrataNo.Core.Common.CommonTypes.SessionValidation;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface IVerificationService
    {
        event EventHandler<SessionValidationEventArgs> SessionValidated;
        event EventHandler<DeviceInfoGatheredEventArgs> DeviceInfoGathered;
        event EventHandler<SessionValidationEventArgs> SessionValidationError;

        bool ValidateSession(string sessionId, string returnUrl, List<string> sccmAvailableApplications, JsonCitrixInfo jsonCitrixInfo);
    }
}
