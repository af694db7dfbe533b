/*
 * Posts JSON requests to a hub server and reads its JSON replies, for three jobs: fetching a token
 * file and saving it to the application temp folder, fetching versioning data, and fetching a
 * client message. Each request is serialized, AES-encrypted with a key built from a constant,
 * Base64-encoded and sent as the single form field "message". Versioning needs the hub base URL,
 * which is read from the registry or, when absent or stale, looked up from a central API. A
 * looked-up URL is passed to a local named-pipe service to be written back. SendRequestToHub is
 * the shared post-and-parse step behind the versioning, message and base-URL calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading.Tasks;
using BrataNo.Core.Common.Crypto;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Configuration;
using BrataNo.Core.Configuration.Folders;
using BrataNo.Core.Logger;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Common.RegistryAccess;
using Utilities.Json;

namespace Utilities.Http
{
    /// <summary>
    /// Stateless between calls apart from the logger, the configuration and one channel factory
    /// built in the constructor.
    /// </summary>
    public class HubHttpClient
    {
        /// <summary>
        /// UTF-8 bytes of this constant are the AES key for every outgoing request and for
        /// decrypting the Base64 success payloads in the base URL and versioning replies, so both
        /// directions depend on the server using the same key.
        /// </summary>
        private const string SeedPassword = "SEED_PASSWORD_PLACEHOLDER";
        /// <summary>
        /// Built once; RetrieveBaseUrlFromCentralApi creates a new channel from it for each base
        /// URL it saves.
        /// </summary>
        private ChannelFactory<IUpdaterContract> serviceChannelFactory;

        /// <summary>
        /// Name of the only form field in every request; its value is the encrypted, Base64-encoded
        /// JSON.
        /// </summary>
        private const string Message = "message";
        /// <summary>
        /// Compared case-sensitively with the result field of token and versioning replies.
        /// </summary>
        private const string ResponseSuccess = "success";

        /// <summary>
        /// Building the factory only sets up the binding and address; no pipe connection is made
        /// until a channel is created and called, so a missing service surfaces later, inside
        /// RetrieveBaseUrlFromCentralApi's try.
        /// </summary>
        public HubHttpClient(ConfigurationBuilder configuration, ILogger logger)
        {
            Logger = logger;
            ConfigurationBuilder = configuration;
            serviceChannelFactory = GetServiceChannelFactory();
        }

        /// <summary>
        /// Returns null for an error HTTP status or an unparseable reply; otherwise returns a
        /// response whose TokenFilePath and ApplicationGuid stay unset when the server reports
        /// failure, the body is empty, the hex cannot be decoded or the file name is invalid, so
        /// callers must check TokenFilePath.
        /// </summary>
        public async Task<DownloadTokenResponse> DownloadTokenFile(String launchUrl,
                     JsonLaunchData launchData, JsonDeviceInfo deviceInfo)
        {
            DownloadTokenResponse response = new DownloadTokenResponse();

            // The callback accepts a certificate only when there are no SSL policy errors; it is
            // removed again at the end of the method when control reaches that point.
            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
            // ServicePointManager settings are process-wide, so they also apply to other HTTP
            // traffic in the same process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            using (var client = new HttpClient())
            {
                JsonDownloadTokenRequest downloadTokenRequestData = new JsonDownloadTokenRequest();
                JsonClientActionResponseDownload actionResponse = new JsonClientActionResponseDownload();
                // The action name tells the server what kind of request this is; the timestamp is
                // Unix seconds from GenerateTimestamp.
                actionResponse.Action = "jukebox-launch";
                actionResponse.Timestamp = GenerateTimestamp();

                JsonDownloadResponseData downloadResponseData = new JsonDownloadResponseData();

                downloadResponseData.LaunchData = launchData;
                downloadResponseData.DeviceInfo = deviceInfo;

                actionResponse.ResponseData = downloadResponseData;
                downloadTokenRequestData.ClientActionResponse = actionResponse;

                byte[] rawData = JsonSerializer.Serialize(downloadTokenRequestData);
                // The plain JSON is logged before it is encrypted.
                Logger.LogInformation(this, "We are sending request to download token file: " + Encoding.UTF8.GetString(rawData));

                byte[] encryptedData = AesCrypto.AesEncrypt(rawData, Encoding.UTF8.GetBytes(SeedPassword));
                // Base64 makes the encrypted bytes text; FormUrlEncodedContent then
                // percent-encodes its '+', '/' and '=' characters.
                var encryptedMessage = Convert.ToBase64String(encryptedData);

                Dictionary<String, String> values = new Dictionary<String, String>();
                values.Add(Message, encryptedMessage);

                FormUrlEncodedContent content = new FormUrlEncodedContent(values);
                using (HttpResponseMessage httpResponseMessage = await client.PostAsync(launchUrl, content))
                {
                    if(!httpResponseMessage.IsSuccessStatusCode)
                    {
                        Logger.LogError(this, "Failed to download token file. Server returned error code: " + httpResponseMessage.StatusCode);
                        return null;
                    }

                    var serverResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    Logger.LogInformation(this, "Read server response: '" + serverResponse + "'");

                    // The reply is parsed as plain JSON here; no decryption is applied to it.
                    if (serverResponse.Equals(string.Empty) == false)
                    {
                        JsonLaunchServerResponse decryptedResponse = null;
                        try
                        {
                            // Parse exceptions are swallowed, so a throw and a null result both
                            // end at the null check below.
                            decryptedResponse = JsonSerializer.DeserializeResponse<JsonLaunchServerResponse>(Encoding.UTF8.GetBytes(serverResponse));
                        }
                        catch{ }

                        if(decryptedResponse == null)
                        {
                            Logger.LogError(this, "Failed to download token file. Failed to parse JSON response.");
                            return null;
                        }

                        // Any result other than exactly "success" is treated as a failure, and the
                        // server's message from the response data is logged.
                        if (decryptedResponse.LaunchResponse.Result.Equals(ResponseSuccess))
                        {
                            Logger.LogInformation(this, "Successfully downloaded token file.");
                            // TokenContents carries the file as hex text, two characters per byte.
                            var tokenFileBinaryData = GetBytesFromBinaryString(decryptedResponse.LaunchResponse.ResponseData.TokenContents);

                            if (tokenFileBinaryData != null)
                            {
                                if (!Directory.Exists(ApplicationFolders.ApplicationTempFolder))
                                {
                                    Directory.CreateDirectory(ApplicationFolders.ApplicationTempFolder);
                                }

                                // The name is "<LicenseGuid>_<DeliveryMethodId>.tok", e.g.
                                // "ab12_3.tok"; checking for invalid file-name characters keeps a
                                // directory separator in either value from placing the file
                                // outside the temp folder.
                                var tokenFileName = string.Format("{0}_{1}.tok", launchData.LicenseGuid, launchData.DeliveryMethodId);
                                if (tokenFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                                {
                                    Logger.LogError(this, "Invalid token file name: " + tokenFileName);
                                }
                                else
                                {
                                    response.TokenFilePath = ApplicationFolders.ApplicationTempFolder + Path.DirectorySeparatorChar + tokenFileName;
                                    Logger.LogInformation(this, "Saving token file to: " + response.TokenFilePath);

                                    if (File.Exists(response.TokenFilePath))
                                    {
                                        Logger.LogInformation(this, "File with that name already exists, remove it.");
                                        File.Delete(response.TokenFilePath);
                                    }

                                    File.WriteAllBytes(response.TokenFilePath, tokenFileBinaryData);
                                    Logger.LogInformation(this, "Successfully saved token file to disk.");
                                    // ApplicationGuid is set only after the file is written, so on
                                    // success both result fields are filled together.
                                    response.ApplicationGuid = decryptedResponse.LaunchResponse.ResponseData.CpApplicationGuid;
                                }
                            }
                            else
                            {
                                Logger.LogError(this, "Failed to decode token file contents.");
                            }
                        }
                        else
                        {
                            Logger.LogError(this, "Failed to download token file. Reason: " + decryptedResponse.LaunchResponse.ResponseData.Message);
                        }
                    }
                    else
                    {
                        Logger.LogError(this, "Server returned empty response while downloading token file. Unknown error.");
                    }
                }
            }

            ServicePointManager.ServerCertificateValidationCallback -= ValidateServerCertificate;

            return response;
        }

        /// <summary>
        /// Three outcomes: a wrapper with InstitutionIdExists false when the registry has no
        /// institution ID, a wrapper holding the data on success, or null when the base URL cannot
        /// be found or the data cannot be fetched.
        /// </summary>
        public async Task<UpgradeResponseWrapper> GetVersioningData()
        {
            UpgradeResponseWrapper responseWrapper = new UpgradeResponseWrapper();
            responseWrapper.InstitutionIdExists = true;
            responseWrapper.Response = null;

            ServicePointManager.ServerCertificateValidationCallback += ValidateServerCertificate;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // Stays true only when the base URL came from the registry; a URL just fetched from
            // the central API is not fetched a second time.
            bool retryIfFails = true;
            // The central API address comes from configuration and is used only when the hub base
            // URL must be looked up.
            var centralApiBaseUrl = ConfigurationBuilder.ApplicationConfiguration.GeneralConfiguration.VersioningLocation;

            var institutionId = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.InstitutionId);
            if (string.IsNullOrEmpty(institutionId))
            {
                Logger.LogWarning(this, "No Institution ID found : check your installation if this is not an initial run.");
                responseWrapper.InstitutionIdExists = false;
                return responseWrapper;
            }

            var baseUrl = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.BaseUrl);
            if (string.IsNullOrEmpty(baseUrl))
            {
                Logger.LogWarning(this, "Base URL of the hub not found. Send request to central API to find it. Central API location: " + centralApiBaseUrl
                    + " InstitutionId: " + institutionId);

                // This lookup also hands the new URL to the named-pipe service to be saved, and
                // returns it already ending in "/".
                baseUrl = await RetrieveBaseUrlFromCentralApi(centralApiBaseUrl, institutionId);
                if (string.IsNullOrEmpty(baseUrl))
                {
                    Logger.LogError(this, "Failed to get base url from central api.");
                    return null;
                }
                else
                {
                    retryIfFails = false;
                }
            }
            else
            {
                if (baseUrl.EndsWith("/") == false)
                {
                    baseUrl = baseUrl + "/";
                }
            }

            Logger.LogInformation(this, "Base url is: " + baseUrl + " Should refresh base url if versioning request fails: " + retryIfFails);

            JsonUpgradeResponse upgradeResponseData = null;
            try
            {
                // SendVersioningRequest already returns null for exceptions inside its body; this
                // catch turns anything else that escapes into null as well.
                upgradeResponseData = await SendVersioningRequest(institutionId, baseUrl);
            }
            catch { }

            if (upgradeResponseData != null)
            {
                Logger.LogInformation(this, "Versioning request was successful.");
                responseWrapper.Response = upgradeResponseData;
                return responseWrapper;
            }
            else
            {
                if (retryIfFails)
                {
                    Logger.LogInformation(this, "Versioning request was unsuccessful. Reaquire base url and resend the request.");
                    // A failed request with a stored URL suggests that URL is stale, so a fresh
                    // one is fetched and the request is sent once more.
                    baseUrl = await RetrieveBaseUrlFromCentralApi(centralApiBaseUrl, institutionId);

                    if (string.IsNullOrEmpty(baseUrl))
                    {
                        Logger.LogError(this, "Failed to refresh base url from central api.");
                        return null;
                    }

                    Logger.LogInformation(this, "New base url value is: " + baseUrl);
                    // This second attempt is the last; a null result here ends the method with
                    // null.
                    upgradeResponseData = await SendVersioningRequest(institutionId, baseUrl);
                    if (upgradeResponseData == null)
                    {
                        Logger.LogError(this, "Failed to get versioning data from the Hub after the base url is refreshed.");
                        return null;
                    }

                    Logger.LogInformation(this, "Versioning request was successful after base url refresh.");
                    responseWrapper.Response = upgradeResponseData;
                    return responseWrapper;
                }
                else
                {
                    Logger.LogError(this, "Failed to get versioning data from the Hub.");
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the message ID to the URL carried in the parameters and returns the ClientMessage
        /// text, or null when the post, parse or result check fails.
        /// </summary>
        public async Task<string> GetClientMessage(JsonRetrieveMessageParameters parameters)
        {
            JsonMessageRequest request = new JsonMessageRequest();
            request.RequestBody.Parameters.MessageId = parameters.MessageId;

            ResponseWrapperClass<JsonMessageResponse> responseWrapper = null;
            try
            {
                // Network exceptions from the post are swallowed here and end up as the null check
                // below.
                responseWrapper = await SendRequestToHub<JsonMessageResponse>(request, parameters.RequestUrl);
            }
            catch { }

            if (responseWrapper == null || responseWrapper.Response == null)
            {
                Logger.LogError(this, "Failed to get retrieve message response from the Hub.");
                return null;
            }

            JsonMessageResponseBody responseBody = null;
            try
            {
                // Reading the body is wrapped so that an exception is logged and turned into null
                // instead of reaching the caller.
                responseBody = responseWrapper.Response.ResponseBody;
            }
            catch (Exception ex)
            {
                Logger.LogError(this, "Exception getting Hub results for the message request: " + ex.Message);
                return null;
            }

            if (responseBody == null)
            {
                Logger.LogError(this, "Hub returned no response body for the message request.");
                return null;
            }

            // Only an explicit Failure result is rejected; any other value, empty included, is
            // read as success.
            if (JsonMessageResponseConstants.Failure.Equals(responseBody.Result))
            {
                Logger.LogError(this, "Hub returned failure for the message request. Code: " + responseBody.Parameters.Code + " reason: " + responseBody.Parameters.Message);
                return null;
            }

            //success
            var result = responseBody.Parameters.ClientMessage;
            Logger.LogInformation(this, "Client message is: " + result);
            return result;
        }

        /// <summary>
        /// Each of the four timeouts is 15 minutes, long enough for slow service operations over
        /// the local pipe.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                SendTimeout = new TimeSpan(0, 15, 0)
            };

            // SaveBaseUrl is called on this local named-pipe endpoint to store a base URL that
            // came from the central API.
            return new ChannelFactory<IUpdaterContract>(binding, new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
        }

        /// <summary>
        /// Accepts the server certificate only when the platform found no chain, name or
        /// availability errors.
        /// </summary>
        private  bool ValidateServerCertificate(Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Seconds since the Unix epoch in UTC, rounded to the nearest second: 10.6 seconds past
        /// the epoch gives 11.
        /// </summary>
        private long GenerateTimestamp()
        {
            DateTime unixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            DateTime now = DateTime.Now;

            double secondsSinceEpoch = Math.Round((now.ToUniversalTime() - unixEpoch).TotalSeconds);
            long timestamp = Convert.ToInt64(secondsSinceEpoch);

            return timestamp;
        }

        /// <summary>
        /// Decodes hex text into bytes: "0AFF" gives {0x0A, 0xFF}; odd length gives null, and an
        /// empty string gives an empty array, which passes the caller's null check.
        /// </summary>
        private byte[] GetBytesFromBinaryString(String data)
        {
            if (data.Length % 2 != 0)
            {
                return null;
            }

            byte[] retVal = new byte[data.Length / 2];
            char[] dataArray = data.ToCharArray();

            int i = 0;
            int j = 0;

            while (i < dataArray.Length)
            {
                // Each pair of characters is parsed as base 16; a non-hex pair makes
                // Convert.ToByte throw, and DownloadTokenFile does not catch that.
                retVal[j] = Convert.ToByte(data.Substring(i, 2), 16);
                i = i + 2;
                j = j + 1;
            }

            return retVal;
        }

        /// <summary>
        /// Same serialize, log, encrypt and Base64 steps that DownloadTokenFile does inline; the
        /// result is the value of the "message" field.
        /// </summary>
        private String PrepareMessageForSending(object message)
        {
            byte[] rawMessage = JsonSerializer.Serialize(message);
            Logger.LogInformation(this, "Sending request: " + Encoding.UTF8.GetString(rawMessage));

            byte[] encryptedData = AesCrypto.AesEncrypt(rawMessage, Encoding.UTF8.GetBytes(SeedPassword));
            return Convert.ToBase64String(encryptedData);
        }

        /// <summary>
        /// Returns null for an error HTTP status, an empty body or a body that cannot be parsed as
        /// T; exceptions from the post itself propagate, which is why every caller wraps this call
        /// in a try.
        /// </summary>
        internal async Task<ResponseWrapperClass<T>> SendRequestToHub<T>(object request, String url) where T : class
        {
            using (var client = new HttpClient())
            {
                Logger.LogInformation(this, "Sending request to Hub : " + url);

                Dictionary<String, String> values = new Dictionary<String, String>();
                values.Add(Message, PrepareMessageForSending(request));

                FormUrlEncodedContent content = new FormUrlEncodedContent(values);
                using (HttpResponseMessage httpResponseMessage = await client.PostAsync(url, content))
                {
                    if(!httpResponseMessage.IsSuccessStatusCode)
                    {
                        Logger.LogError(this, "Failed to get server response. Server returned code: " + httpResponseMessage.StatusCode);
                        return null;
                    }

                    var serverResponse = await httpResponseMessage.Content.ReadAsStringAsync();
                    Logger.LogInformation(this, "Server response to request is : " + serverResponse);

                    if (string.IsNullOrEmpty(serverResponse))
                    {
                        Logger.LogError(this, "Server returned empty response.");
                        return null;
                    }

                    T responseData = null;
                    try
                    {
                        responseData = JsonSerializer.DeserializeResponse<T>(Encoding.UTF8.GetBytes(serverResponse));
                    }
                    catch { }

                    if (responseData == null)
                    {
                        Logger.LogError(this, "Failed to parse server response.");
                        return null;
                    }

                    Logger.LogInformation(this, "Response from the Hub received.");
                    // The raw text is kept because callers parse it again with a different
                    // response shape once they know the result.
                    return new ResponseWrapperClass<T>()
                    {
                        RawResponse = serverResponse,
                        Response = responseData
                    };
                }
            }
        }

        /// <summary>
        /// Returns the hub base URL ending in "/", or null on any failure; a found URL is also
        /// handed to the named-pipe service to be stored, and is returned even if saving fails.
        /// </summary>
        private async Task<String> RetrieveBaseUrlFromCentralApi(String centralVersioningApiUrl, String institutionId)
        {
            Logger.LogInformation(this, "Sending base url request to central api.");
            var locationUrl = CombineUrlParts(centralVersioningApiUrl, ConfigurationBuilder.ApplicationConfiguration.GeneralConfiguration.InstitutionInformationLocation);

            String baseUrl = null;

            JsonInstitutionInformationRequest requestData = new JsonInstitutionInformationRequest();
            requestData.InstitutionRequest.RequestData.InstitutionId = institutionId;

            ResponseWrapperClass<JsonInstitutionInformationResponse> responseWrapper = null;
            try
            {
                responseWrapper = await SendRequestToHub<JsonInstitutionInformationResponse>(requestData, locationUrl);
            }
            catch { }

            if (responseWrapper == null || responseWrapper.Response == null)
            {
                Logger.LogError(this, "Failed to parse server base url response.");
                return null;
            }

            // A malformed reply, or a failure reply without its response data, ends the lookup
            // with null, as a reply that could not be parsed does.
            try
            {
                //check if message returned failure
                var result = responseWrapper.Response.InstitutionResponse.Result;

                // An empty result counts as failure here; the raw reply is then parsed again with
                // ResponseData as an object holding Code and Message.
                if (string.IsNullOrEmpty(result) || result.Equals(JsonInstitutionInformationResponseConstants.Failure))
                {
                    var failureResponse = JsonSerializer.DeserializeResponse<JsonInstitutionInformationResponse<JsonInstitutionInformationResponseData>>(Encoding.UTF8.GetBytes(responseWrapper.RawResponse));

                    Logger.LogError(this, "Server returned failure message. Code: " + failureResponse.InstitutionResponse.ResponseData.Code + " message: " + failureResponse.InstitutionResponse.ResponseData.Message);
                    return null;
                }

                //success
                var successResponse = JsonSerializer.DeserializeResponse<JsonInstitutionInformationResponse<String>>(Encoding.UTF8.GetBytes(responseWrapper.RawResponse));

                var encryptedResponse = Convert.FromBase64String(successResponse.InstitutionResponse.ResponseData);
                var decryptedResponse = AesCrypto.AesDecrypt(encryptedResponse, Encoding.UTF8.GetBytes(SeedPassword));

                Logger.LogInformation(this, "Decrypted success response data is: " + Encoding.UTF8.GetString(decryptedResponse));
                var successResponseData = JsonSerializer.DeserializeResponse<JsonInstitutionInformationResponseData>(decryptedResponse);

                baseUrl = successResponseData.JallaTiaUrl;
                Logger.LogInformation(this, "Base url accured from the server. Base url: " + baseUrl);
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while reading the base url response.", ex);
                return null;
            }

            // A trailing slash is added so the URL matches the form used for registry values in
            // GetVersioningData.
            if (string.IsNullOrEmpty(baseUrl) == false)
            {
                if (baseUrl.EndsWith("/") == false)
                {
                    baseUrl = baseUrl + "/";
                }
            }

            try
            {
                // A new channel per save; a false return or an exception is only logged, and the
                // URL is still returned.
                var serviceChannel = serviceChannelFactory.CreateChannel();
                if (serviceChannel.SaveBaseUrl(baseUrl) == false)
                {
                    Logger.LogWarning(this, "Failed to write base url to the registry.");
                }
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception caught while writing base url to registry.", ex);
            }

            return baseUrl;
        }

        /// <summary>
        /// Sends the institution ID and the installed version read from the registry, and returns
        /// the version data with its decrypted payload, or null; the whole body is inside one try,
        /// so exceptions become null.
        /// </summary>
        private async Task<JsonUpgradeResponse> SendVersioningRequest(String institutionId, String baseUrl)
        {
            try
            {
                Logger.LogInformation(this, "Querying versioning data for Institution ID : " + institutionId);
                var versioningUri = CombineUrlParts(baseUrl, ConfigurationBuilder.ApplicationConfiguration.GeneralConfiguration.VersionInformationLocation);

                JsonVersionRequest request = new JsonVersionRequest();
                request.VersionRequestData.Parameters.InstitutionId = institutionId;
                request.VersionRequestData.Parameters.CurrentVersionInfo.AppManager =
                    RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixRegistryRoot, RegistryConstants.Version);

                Logger.LogInformation(this, "Sending versioning request to Hub : " + versioningUri);

                ResponseWrapperClass<JsonUpgradeServerResponse> responseWrapper = null;
                try
                {
                    responseWrapper = await SendRequestToHub<JsonUpgradeServerResponse>(request, versioningUri);
                }
                catch { }

                if (responseWrapper == null || responseWrapper.Response == null)
                {
                    Logger.LogError(this, "Failed to parse server versioning response.");
                    return null;
                }

                var result = responseWrapper.Response.VersionData.Result;

                // Unlike the base URL lookup, an empty result counts as success here; only a
                // non-empty value other than "success" is a failure.
                if (string.IsNullOrEmpty(result) == false && result.Equals(ResponseSuccess) == false)
                {
                    // The failure form carries Code and Message in ResponseData, so the raw text
                    // is parsed again with that shape.
                    var failureResponse = JsonSerializer.DeserializeResponse<JsonUpgradeServerResponse<JsonUpgradeResponseData>>(Encoding.UTF8.GetBytes(responseWrapper.RawResponse));

                    Logger.LogError(this, "Server returned failure message. Code: " + failureResponse.VersionData.ResponseData.Code + " message: " + failureResponse.VersionData.ResponseData.Message);
                    return null;
                }

                //success
                var successResponse = JsonSerializer.DeserializeResponse<JsonUpgradeServerResponse<String>>(Encoding.UTF8.GetBytes(responseWrapper.RawResponse));

                // The success payload is Base64 of AES-encrypted JSON, decrypted with the same key
                // as outgoing requests.
                var encryptedResponse = Convert.FromBase64String(successResponse.VersionData.ResponseData);
                var decryptedResponse = AesCrypto.AesDecrypt(encryptedResponse, Encoding.UTF8.GetBytes(SeedPassword));

                Logger.LogInformation(this, "Decrypted success response data is: " + Encoding.UTF8.GetString(decryptedResponse));
                var successResponseData = JsonSerializer.DeserializeResponse<JsonUpgradeResponseData>(decryptedResponse);

                // The decrypted object replaces the encrypted string in the typed response, and
                // that version data object is what callers receive.
                responseWrapper.Response.VersionData.ResponseData = successResponseData;
                return responseWrapper.Response.VersionData;
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "WebException caught while getting versioning data.", ex);
                return null;
            }
        }

        private String CombineUrlParts(String basePath, String endpointPath)
        {
            var basePathTrimmed = basePath.TrimEnd(new char[] { '/' });
            var endpointPathTrimmed = endpointPath.TrimStart(new char[] { '/' });

            return basePathTrimmed + "/" + endpointPathTrimmed;
        }

        /// <summary>
        /// Set by the constructor; every method logs through it, so it must not be null.
        /// </summary>
        public ILogger Logger { get; set; }
        /// <summary>
        /// Supplies the versioning, institution-information and version-information locations read
        /// during the versioning flow.
        /// </summary>
        public ConfigurationBuilder ConfigurationBuilder { get; set; }
    }
}
