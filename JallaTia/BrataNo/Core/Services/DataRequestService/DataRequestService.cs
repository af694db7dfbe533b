using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Threading.Tasks;
using BrataNo.Core.Common.CommonTypes.Versioning;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.CommonTypes.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using Services;
using Utilities.Http;
using Utilities.Json;

namespace BrataNo.Core.Services.DataRequestService
{
    /// <summary>
    /// Receives the portal's requests on this machine (HTTP posts to the configured host and port,
    /// retrieved messages and the program argument) and raises one typed event per request kind;
    /// talks to the hub for versioning data, launch tokens and validation data.
    /// </summary>
    public class DataRequestService : BaseService, IRequestService
    {
        #region Fields

        private const string ProtocolPrefix = "elmerixhub://";

        private const string ResponseSuccess = "success";

        private readonly object m_monitorLock = new object();

        private HttpListener m_listener;

        private HubHttpClient m_hubClient;

        private ChannelFactory<IUpdaterContract> m_serviceChannelFactory;

        #endregion Fields

        #region Events

        public event EventHandler<DataRequestEventArgs<JsonCitrixLaunchRequest>> CitrixLaunchRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonVirtualLaunchRequest>> VirtualLaunchRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonSccmLaunchRequest>> SccmLaunchRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonLocalLaunchRequest>> LocalLaunchRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonValidateRequest>> ValidateRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonRetrieveMessageRequest>> RetrieveMessageRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonProtocolLaunchRequest>> ProtocolLaunchRequestReceived;
        public event EventHandler<DataRequestEventArgs<JsonParallelsRdpLaunchRequest>> ParallelsRdpLaunchRequestReceived;
        public event EventHandler UnknownMessageFormatReceived;
        public event EventHandler ValidationDataSent;
        public event EventHandler<TokenFileDownloadedEventArgs> TokenFileDownloaded;
        public event EventHandler DataRequestError;
        public event EventHandler DataRequestWarning;
        public event EventHandler<VersioningDataAquiredEventArgs> VersioningDataAquired;

        #endregion Events

        #region Constructor

        public DataRequestService(ConfigurationBuilder configuration, ILogger logger)
        {
            Configuration = configuration;
            Logger = logger;
            m_hubClient = new HubHttpClient(configuration, logger);
            m_serviceChannelFactory = new ChannelFactory<IUpdaterContract>(new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                SendTimeout = new TimeSpan(0, 15, 0)
            }, new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
        }

        #endregion Constructor

        #region Properties

        protected ConfigurationBuilder Configuration { get; private set; }

        protected ILogger Logger { get; private set; }

        #endregion Properties

        #region IService

        public void InitialiseService()
        {
        }

        public void DisposeService()
        {
            StopRequestMonitor();
        }

        #endregion IService

        #region Request monitor

        /// <summary>
        /// Listens on http://{Localhost}:{Port}/ for the portal's posts; does nothing while already listening.
        /// </summary>
        public void StartRequestMonitor()
        {
            lock (m_monitorLock)
            {
                if (m_listener != null)
                {
                    return;
                }

                var socket = Configuration.ApplicationConfiguration.RequestSocketConfiguration;
                var prefix = "http://" + socket.Localhost + ":" + socket.Port + "/";
                try
                {
                    m_listener = new HttpListener();
                    m_listener.Prefixes.Add(prefix);
                    m_listener.Start();
                    Logger.LogInformation(this, "Request monitor listening on " + prefix);
                    m_listener.BeginGetContext(OnRequest, m_listener);
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Failed to start the request monitor on " + prefix + ". ", ex);
                    m_listener = null;
                    AlertSimpleEvent(DataRequestError);
                }
            }
        }

        public void StopRequestMonitor()
        {
            lock (m_monitorLock)
            {
                if (m_listener == null)
                {
                    return;
                }

                m_listener.Close();
                m_listener = null;
                Logger.LogInformation(this, "Request monitor stopped.");
            }
        }

        private void OnRequest(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, listener);
            }
            catch (Exception)
            {
                // The monitor was stopped.
                return;
            }

            byte[] message;
            using (var body = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(body);
                message = body.ToArray();
            }

            context.Response.StatusCode = (int)HttpStatusCode.OK;
            context.Response.Close();

            if (message.Length > 0)
            {
                Logger.LogInformation(this, "Request received: " + Encoding.UTF8.GetString(message));
                ProcessRequest(message);
            }
        }

        #endregion Request monitor

        #region Requests

        public void ProcessRetrievedMessage(string message)
        {
            Logger.LogInformation(this, "Processing retrieved message.");
            ProcessRequest(Encoding.UTF8.GetBytes(StripProtocol(message)));
        }

        public void ProcessManualRequest(string request)
        {
            Logger.LogInformation(this, "Processing manual request.");
            ProcessRequest(Encoding.UTF8.GetBytes(StripProtocol(request)));
        }

        private static string StripProtocol(string message)
        {
            if (message.StartsWith(ProtocolPrefix, StringComparison.OrdinalIgnoreCase))
            {
                message = message.Substring(ProtocolPrefix.Length);
            }
            return Uri.UnescapeDataString(message);
        }

        /// <summary>
        /// Raises the event of the request's type, or UnknownMessageFormatReceived when the
        /// serializer does not accept it (another message format included).
        /// </summary>
        private void ProcessRequest(byte[] message)
        {
            var request = JsonSerializer.Deserialize(message);
            if (request == null)
            {
                Logger.LogWarning(this, "Unknown message format received.");
                AlertSimpleEvent(UnknownMessageFormatReceived);
                return;
            }

            if (request is JsonValidateRequest validateRequest)
            {
                var args = new DataRequestEventArgs<JsonValidateRequest>(validateRequest);
                args.InvalidateUpgradeResponse = SaveInstitutionIdAndUrl(validateRequest);
                AlertRequestReceived(ValidateRequestReceived, args);
            }
            else if (request is JsonCitrixLaunchRequest citrixRequest)
            {
                AlertRequestReceived(CitrixLaunchRequestReceived, new DataRequestEventArgs<JsonCitrixLaunchRequest>(citrixRequest));
            }
            else if (request is JsonSccmLaunchRequest sccmRequest)
            {
                AlertRequestReceived(SccmLaunchRequestReceived, new DataRequestEventArgs<JsonSccmLaunchRequest>(sccmRequest));
            }
            else if (request is JsonLocalLaunchRequest localRequest)
            {
                AlertRequestReceived(LocalLaunchRequestReceived, new DataRequestEventArgs<JsonLocalLaunchRequest>(localRequest));
            }
            else if (request is JsonProtocolLaunchRequest protocolRequest)
            {
                AlertRequestReceived(ProtocolLaunchRequestReceived, new DataRequestEventArgs<JsonProtocolLaunchRequest>(protocolRequest));
            }
            else if (request is JsonParallelsRdpLaunchRequest parallelsRequest)
            {
                AlertRequestReceived(ParallelsRdpLaunchRequestReceived, new DataRequestEventArgs<JsonParallelsRdpLaunchRequest>(parallelsRequest));
            }
            else if (request is JsonRetrieveMessageRequest retrieveRequest)
            {
                AlertRequestReceived(RetrieveMessageRequestReceived, new DataRequestEventArgs<JsonRetrieveMessageRequest>(retrieveRequest));
            }
            else if (request is JsonVirtualLaunchRequest virtualRequest)
            {
                AlertRequestReceived(VirtualLaunchRequestReceived, new DataRequestEventArgs<JsonVirtualLaunchRequest>(virtualRequest));
            }
        }

        /// <summary>
        /// Saves the request's institution and base URL through the updater service; true when the
        /// institution changed, so that cached versioning data is dropped.
        /// </summary>
        private bool SaveInstitutionIdAndUrl(JsonValidateRequest request)
        {
            try
            {
                var channel = m_serviceChannelFactory.CreateChannel();
                return channel.SaveInstitutionIdAndUrl(request.RequestBody.InstitutionId, request.RequestBody.Parameters.BaseUrl);
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while saving institution ID and base url.", ex);
                return false;
            }
        }

        #endregion Requests

        #region Hub

        /// <summary>
        /// Posts the validation data in the hub's message format; the answer's validation-response
        /// result tells ValidationDataSent from DataRequestWarning.
        /// </summary>
        public void SendValidationData(Uri validationUri, JsonOutgoingRequest validationData)
        {
            Task.Run(async () =>
            {
                try
                {
                    var response = await m_hubClient.SendRequestToHub<JsonValidationServerResponse>(validationData, validationUri.ToString());
                    if (response == null || response.Response.ValidationResponse == null)
                    {
                        Logger.LogError(this, "Failed to send validation data.");
                        AlertSimpleEvent(DataRequestError);
                    }
                    else if (ResponseSuccess.Equals(response.Response.ValidationResponse.Result))
                    {
                        Logger.LogInformation(this, "Validation data sent.");
                        AlertSimpleEvent(ValidationDataSent);
                    }
                    else
                    {
                        var data = response.Response.ValidationResponse.ResponseData;
                        Logger.LogWarning(this, "Validation data refused. Code: " + data?.Code + " message: " + data?.Message);
                        AlertSimpleEvent(DataRequestWarning);
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Exception caught while sending validation data.", ex);
                    AlertSimpleEvent(DataRequestError);
                }
            });
        }

        public void GetVersioningData()
        {
            Task.Run(async () =>
            {
                var args = new VersioningDataAquiredEventArgs() { Status = VersioningDataAquiredStatus.Failure };
                try
                {
                    var response = await m_hubClient.GetVersioningData();
                    if (response != null && !response.InstitutionIdExists)
                    {
                        args.Status = VersioningDataAquiredStatus.IgnoreFailure;
                    }
                    else if (response != null && response.Response != null)
                    {
                        args.Status = VersioningDataAquiredStatus.Success;
                        args.VersioningData = response.Response;
                    }
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Exception caught while getting versioning data.", ex);
                }

                Logger.LogInformation(this, "Versioning data request ended: " + args.Status);
                AlertVersioningDataAquired(args);
            });
        }

        public void GetLaunchTokenFromHub(JsonVirtualLaunchRequest request, JsonDeviceInfo deviceInfo)
        {
            var parameters = request.RequestBody.Parameters;
            DownloadToken(parameters.LaunchUrl, parameters.LaunchData,
                new TokenFileDownloadedEventArgs() { Request = request, DeviceInfo = deviceInfo });
        }

        public void GetLaunchTokenFromHub(JsonVirtualLaunchRequest request, JsonLaunchDependency dependency, JsonDeviceInfo deviceInfo)
        {
            DownloadToken(dependency.LaunchUrl, dependency.LaunchData,
                new TokenFileDownloadedEventArgs() { Request = request, Dependency = dependency, DeviceInfo = deviceInfo });
        }

        private void DownloadToken(string launchUrl, JsonLaunchData launchData, TokenFileDownloadedEventArgs args)
        {
            Task.Run(async () =>
            {
                try
                {
                    var response = await m_hubClient.DownloadTokenFile(launchUrl, launchData, args.DeviceInfo);
                    if (response == null || string.IsNullOrEmpty(response.TokenFilePath))
                    {
                        Logger.LogError(this, "Failed to download token file from " + launchUrl);
                        AlertSimpleEvent(DataRequestError);
                        return;
                    }

                    args.TokenFilePath = response.TokenFilePath;
                    args.ApplicationGuid = response.ApplicationGuid;
                    AlertTokenFileDownloaded(args);
                }
                catch (Exception ex)
                {
                    Logger.LogException(this, "Exception caught while downloading token file.", ex);
                    AlertSimpleEvent(DataRequestError);
                }
            });
        }

        #endregion Hub

        #region Alerts

        protected void AlertRequestReceived<T>(EventHandler<DataRequestEventArgs<T>> handler, DataRequestEventArgs<T> args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void AlertVersioningDataAquired(VersioningDataAquiredEventArgs args)
        {
            if (VersioningDataAquired != null)
            {
                VersioningDataAquired(this, args);
            }
        }

        protected void AlertTokenFileDownloaded(TokenFileDownloadedEventArgs args)
        {
            if (TokenFileDownloaded != null)
            {
                TokenFileDownloaded(this, args);
            }
        }

        protected void AlertSimpleEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion Alerts
    }
}
