/*
 * Builds a session-validation payload and hands it to SessionValidated subscribers instead of
 * sending it itself. ValidateSession fills a JsonValidationDataRequest with the session id, device
 * info and local applications from the MachineInfo field, the caller's citrixInfo and app list,
 * and a seconds-since-epoch timestamp. BuildValidationUrl picks the target URI, preferring the
 * caller's returnUrl and otherwise joining a registry base with ValidationLocation.
 * ExecuteHttpRequest then raises SessionValidated synchronously. Any exception on this path,
 * including one thrown by a SessionValidated handler, is logged and turned into a failure payload
 * raised through SessionValidationError.
 */
using BrataNo.Core.Common.CommonTypes.SessionValidation;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using Utilities.MachineInfo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataNo.Core.Services.VerificationService
{
    /// <summary>
    /// Provides session validation utilities.
    /// </summary>
    public class VerificationService : BaseService, IVerificationService
    {
        #region Constants
        
        private const string X86 = "32-bit";
        private const string X64 = "64-bit";
        private const string WindowsOsCategory = "windows";
        private const string TrueStringValue = "1";
        private const string FalseStringValue = "0";
        private const string IdentifierSalt = "<<REMOVED>>";
        private const string ValidationSalt = "<<REMOVED>>";
        /// <summary>
        /// Appended to the registry base URL only when the caller gives no return URL; it starts
        /// with a slash, so BuildValidationUrl trims one trailing slash from the base first.
        /// </summary>
        private const string ValidationLocation = "/appj/user-session/validate";
        
        #endregion

        #region Members

        /// <summary>
        /// Created once per service in the constructor; ValidateSession uses it for device info and
        /// for the local application list.
        /// </summary>
        private MachineInfo m_machineInfoManager;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a VerificationService object.
        /// </summary>
        /// <param name="configuration">The ConfigurationBuilder.</param>
        /// <param name="logger">The ILogger.</param>
        public VerificationService(ConfigurationBuilder configuration, ILogger logger)
        {
            ConfigurationBuilder = configuration;
            Logger = logger;
            // The machine-info helper logs through the same logger passed to this service.
            m_machineInfoManager = new MachineInfo(logger);
        }

        #endregion

        #region Events

        /// <summary>
        /// Event raised when the session is validated.
        /// </summary>
        public event EventHandler<SessionValidationEventArgs> SessionValidated;

        /// <summary>
        /// Event raised when Device Info is gathered.
        /// </summary>
        public event EventHandler<DeviceInfoGatheredEventArgs> DeviceInfoGathered;

        /// <summary>
        /// Event raised when an error was encountered in session validation.
        /// </summary>
        public event EventHandler<SessionValidationEventArgs> SessionValidationError;

        #endregion

        #region Event invokers

        /// <summary>
        /// Event invoker for SessionValidated.
        /// </summary>
        /// <param name="args">The SessionValidationEventArgs for the event.</param>
        protected virtual void AlertSessionValidated(SessionValidationEventArgs args)
        {
            // The null-conditional call makes raising with no subscribers a no-op, so
            // ValidateSession can still return true when nobody listens.
            SessionValidated?.Invoke(this, args);
        }

        /// <summary>
        /// Event invoker for DeviceInfoGathered.
        /// </summary>
        /// <param name="args">The DeviceInfoGatheredEventArgs for the event.</param>
        protected virtual void AlertDeviceInfoGathered(DeviceInfoGatheredEventArgs args)
        {
            // Same null-conditional pattern: with no subscribers nothing is raised.
            DeviceInfoGathered?.Invoke(this, args);
        }

        /// <summary>
        /// Event invoker for SessionValidationError.
        /// </summary>
        /// <param name="args">The SessionValidationEventArgs for the event.</param>
        protected virtual void AlertSessionValidationError(SessionValidationEventArgs args)
        {
            // Handlers run synchronously inside ValidateSession's catch block; an exception thrown
            // here is not caught by the inner try and leaves the method.
            SessionValidationError?.Invoke(this, args);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets or sets the ConfigurationBuilder.
        /// </summary>
        public ConfigurationBuilder ConfigurationBuilder { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Validates the given session.
        /// </summary>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="returnUrl">The URL to which the response is sent.</param>
        /// <param name="sccmAvailableApps">Available apps received from SCCM client.</param>
        /// <param name="citrixInfo">The CitrixInfo object.</param>
        /// <returns>True if validation process was started successfully, false otherwise.</returns>
        public bool ValidateSession(string sessionId, string returnUrl, List<string> sccmAvailableApps, JsonCitrixInfo citrixInfo)
        {
            try
            {
                Logger.LogInformation(this, $"Started validationg session...");

                JsonValidationDataRequest jsonValidationDataRequest = new JsonValidationDataRequest();
                JsonClientActionResponse jsonClientActionResponse = new JsonClientActionResponse();
                // The success payload carries the session id, device info, additional info and
                // timestamp; the failure payload built in the catch block carries only a message
                // and timestamp.
                jsonClientActionResponse.Action = "validate";
                jsonClientActionResponse.Result = "success";
                JsonValidationData jsonValidationData = new JsonValidationData();
                jsonValidationData.SessionId = sessionId;
                jsonClientActionResponse.JsonValidationData = jsonValidationData;
                jsonValidationDataRequest.ClientActionResponse = jsonClientActionResponse;

                Logger.LogInformation(this, "Gathering machine info");

                JsonDeviceInfo deviceInfo = m_machineInfoManager.GatherMachineInfo();

                Logger.LogInformation(this, "Machine info gathered");

                jsonValidationDataRequest.ClientActionResponse.JsonValidationData.JsonDeviceInfo = deviceInfo;

                JsonAdditionalInfo jsonAdditionalInfo = new JsonAdditionalInfo();

                jsonAdditionalInfo.JsonCitrixInfo = citrixInfo;

                Logger.LogInformation(this, "Gathering SCCM client information");

                JsonSccmInfo jsonSccmInfo = new JsonSccmInfo();
                jsonSccmInfo.SccmInstalled = false;

                // A null list marks SCCM as not installed and leaves AvailableApplications unset;
                // an empty list still counts as installed, with an empty array.
                if (sccmAvailableApps != null)
                {
                    jsonSccmInfo.SccmInstalled = true;
                    jsonSccmInfo.AvailableApplications = sccmAvailableApps.ToArray();
                }

                jsonAdditionalInfo.JsonSccmInfo = jsonSccmInfo;
                jsonValidationDataRequest.ClientActionResponse.JsonValidationData.JsonAdditionalInfo = jsonAdditionalInfo;
                // Reaches the additional-info object through the request, so it depends on the
                // assignment on the line above.
                jsonValidationDataRequest.ClientActionResponse.JsonValidationData.JsonAdditionalInfo.LocalApplications = m_machineInfoManager.GetLocalApplications();

                Logger.LogInformation(this, "Generating timestamp.");

                long timestamp = GenerateTimestamp();
                jsonValidationDataRequest.Timestamp = timestamp;

                Logger.LogInformation(this, "Building validation URL.");

                Uri uri = BuildValidationUrl(returnUrl);
                // Null here means the return URL was empty and the registry base could not be
                // read; throwing sends control to the catch block below.
                if (uri == null)
                {
                    throw new InvalidOperationException("Failed to read base validation location.");
                }

                Logger.LogInformation(this, "Validation URL built.");
                Logger.LogInformation(this, "Executing HTTP request.");

                // Raises SessionValidated synchronously, so true only means every handler returned
                // without throwing; a handler's exception lands in the catch block and the method
                // returns false.
                ExecuteHttpRequest(uri, jsonValidationDataRequest);
                return true;
            }
            catch (Exception e)
            {
                Logger.LogException(this, "Exception caught while validating session.", e);
                SessionValidationEventArgs args = new SessionValidationEventArgs();

                try
                {
                    // Rebuilt from scratch because the failed attempt may have thrown partway
                    // through building the first request.
                    JsonValidationDataRequest jsonValidationDataRequest = new JsonValidationDataRequest();
                    jsonValidationDataRequest.Timestamp = GenerateTimestamp();
                    JsonClientActionResponse jsonClientActionResponse = new JsonClientActionResponse();
                    jsonClientActionResponse.Action = "validate";
                    jsonClientActionResponse.Result = "failure";
                    JsonValidationData jsonValidationData = new JsonValidationData();
                    jsonValidationData.Message = e.Message;
                    jsonClientActionResponse.JsonValidationData = jsonValidationData;
                    jsonValidationDataRequest.ClientActionResponse = jsonClientActionResponse;
                    // If BuildValidationUrl throws here, ValidationData is never assigned, yet the
                    // inner catch still lets the error event fire with whatever args holds.
                    args.ValidationUri = BuildValidationUrl(returnUrl);
                    args.ValidationData = jsonValidationDataRequest;
                }
                catch (Exception)
                {
                    // Ignored - event will be fired
                }

                AlertSessionValidationError(args);
                return false;
            }
        }
       
        /// <summary>
        /// Generates the timestamp.
        /// </summary>
        /// <returns>A long representing the time since UNIX epoch.</returns>
        private long GenerateTimestamp()
        {
            // Math.Round on a double rounds halves to even, so a difference of 90.5 seconds gives
            // 90 and 91.5 gives 92.
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            TimeSpan diff = DateTime.Now.ToUniversalTime() - epoch;
            double seconds = Math.Round(diff.TotalSeconds);
            return Convert.ToInt64(seconds);
        }

        /// <summary>
        /// Builds the session validation URL.
        /// </summary>
        /// <returns>The validation URL if succesful, null otherwise.</returns>
        private Uri BuildValidationUrl(string returnUrl)
        {
            Logger.LogInformation(this, $"Building validation url. Return url is: {returnUrl}");

            string validationUrl;

            // Any non-empty return URL, even whitespace, is used as given; the Uri constructor
            // below then throws for a malformed or relative string.
            if (returnUrl != null && !returnUrl.Equals(string.Empty))
            {
                validationUrl = returnUrl;
            }
            else
            {
                // Only consulted when no return URL is given; a missing value makes the method
                // return null instead of throwing.
                validationUrl = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot,
                    RegistryConstants.BaseUrl);

                if (validationUrl == null)
                {
                    Logger.LogInformation(this, "Failed to read base validation location.");
                    return null;
                }

                if (validationUrl.EndsWith("/"))
                {
                    // Removes exactly one trailing slash: a base ending in "x/" yields "x" +
                    // ValidationLocation, while one ending in "x//" still keeps a doubled slash.
                    validationUrl = validationUrl.Substring(0, validationUrl.Length - 1);
                }

                validationUrl += ValidationLocation;
            }

            return new Uri(validationUrl);
        }
        
        /// <summary>
        /// Executes the HTTP request.
        /// </summary>
        /// <param name="requestUri">The URI.</param>
        /// <param name="request">The described request.</param>
        private void ExecuteHttpRequest(Uri requestUri, JsonValidationDataRequest request)
        {
            // Despite its name, the method sends nothing over the network; it packages the URI and
            // payload into event args and raises SessionValidated for subscribers to act on.
            SessionValidationEventArgs args = new SessionValidationEventArgs();
            args.ValidationUri = requestUri;
            args.ValidationData = request;
            AlertSessionValidated(args);
        }
        #endregion
    }
}
