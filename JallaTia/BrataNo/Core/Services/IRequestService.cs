/*
 * Contract for the component that receives data requests. It declares one event per request kind
 * (Citrix, virtual, SCCM, local, validate, retrieve-message, protocol and Parallels RDP), each
 * carrying the matching JSON request type in DataRequestEventArgs. Separate events cover an
 * unknown message format, errors and warnings. Monitoring is started and stopped through explicit
 * calls. The same contract also sends validation data, requests launch tokens and versioning data,
 * and accepts raw strings for processing.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.CommonTypes.DataRequest;
using Services;
using BrataNo.Core.Common.CommonTypes.Versioning;

namespace BrataNo.Core.Services
{
    public interface IRequestService : IService
    {
        event EventHandler<DataRequestEventArgs<JsonCitrixLaunchRequest>> CitrixLaunchRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonVirtualLaunchRequest>> VirtualLaunchRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonSccmLaunchRequest>> SccmLaunchRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonLocalLaunchRequest>> LocalLaunchRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonValidateRequest>> ValidateRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonRetrieveMessageRequest>> RetrieveMessageRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonProtocolLaunchRequest>> ProtocolLaunchRequestReceived;
        event EventHandler<DataRequestEventArgs<JsonParallelsRdpLaunchRequest>> ParallelsRdpLaunchRequestReceived;
        event EventHandler UnknownMessageFormatReceived;
        event EventHandler ValidationDataSent;
        event EventHandler<TokenFileDownloadedEventArgs> TokenFileDownloaded;
        event EventHandler DataRequestError;
        event EventHandler DataRequestWarning;
        event EventHandler<VersioningDataAquiredEventArgs> VersioningDataAquired;

        void StartRequestMonitor();

        void StopRequestMonitor();

        void SendValidationData(Uri validationUri, JsonOutgoingRequest validationData);

        void GetLaunchTokenFromHub(JsonVirtualLaunchRequest request, JsonDeviceInfo deviceInfo);

        /// <summary>
        /// Overload of the call above that adds a JsonLaunchDependency argument between the request
        /// and the device info.
        /// </summary>
        void GetLaunchTokenFromHub(JsonVirtualLaunchRequest request, JsonLaunchDependency dependency, JsonDeviceInfo deviceInfo);

        void GetVersioningData();
        /// <summary>
        /// This method and the next take raw strings, whereas the other methods take typed JSON
        /// objects.
        /// </summary>
        void ProcessRetrievedMessage(string message);
        void ProcessManualRequest(string request);
    }
}
