/*
 * Maps the JSON messages the client exchanges to C# objects through data-contract classes:
 * incoming client-action requests, launch replies, and the message, institution-information and
 * version exchanges. Every class derived from JsonIncomingRequest redeclares RequestBody with a
 * typed body under the key client-action-request. Each of those bodies is or derives from
 * JsonRequestBody, so institution-id, message-format, action and application-type are shared and
 * only the shape of request-data changes. The constant classes hold the strings that action,
 * application-type, upgrade-type and result fields can be compared with. The
 * institution-information, version and message requests build their nested objects and fixed
 * action strings in their constructors, so a caller fills in only the variable values.
 */
namespace BrataNo.Core.Common.Wrapper.DataRequest {
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Launch settings for a Citrix resource. Its wire keys use underscores, unlike the hyphenated
    /// keys of most contracts here, so a key must be copied exactly as written when a member is
    /// added.
    /// </summary>
    [DataContract]
    public class JsonCitrixLaunchParameters {
        [DataMember(Name = "server_host")]
        public string ServerHost { get; set; }

        [DataMember(Name = "resource_name")]
        public string ResourceName { get; set; }
        
        [DataMember(Name = "cmd_line_params")]
        public string CmdLineParams { get; set; }

        [DataMember(Name = "launch_method")]
        public string LaunchMethod { get; set; }
    }

    [DataContract]
    public abstract class JsonIncomingRequest
    {
        /// <summary>
        /// This property has no DataMember attribute, so it sits outside the data contract and a
        /// contract-based serializer neither reads nor writes it. Each derived request declares its
        /// own typed RequestBody under client-action-request instead.
        /// </summary>
        public JsonRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonCitrixLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonCitrixLaunchRequestBody RequestBody { get; set; }
    }

    /// <summary>
    /// Fields common to every client-action-request body. Each typed body below adds only a
    /// request-data member, so the same JSON key maps to a different parameters class depending on
    /// which body type is used.
    /// </summary>
    [DataContract]
    public class JsonRequestBody
    {
        [DataMember(Name = "institution-id")]
        public string InstitutionId { get; set; }

        [DataMember(Name = "message-format")]
        public string MessageFormat { get; set; }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "application-type")]
        public string ApplicationType { get; set; }
    }

    [DataContract]
    public class JsonCitrixLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonCitrixLaunchParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonParallelsRdpLaunchParameters
    {
        /// <summary>
        /// Only the DataMember name reaches the wire. Renaming this lowercase property leaves the
        /// key tsclient-params unchanged, while changing Name alters which key is matched.
        /// </summary>
        [DataMember(Name = "tsclient-params")]
        public string tsClientParams { get; set; }
    }

    [DataContract]
    public class JsonParallelsRdpLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonParallelsRdpLaunchRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonParallelsRdpLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonParallelsRdpLaunchParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonSccmLaunchParameters
    {
        [DataMember(Name = "application-id")]
        public string ApplicationId { get; set; }

        [DataMember(Name = "revision-id")]
        public string RevisionId { get; set; }

        /// <summary>
        /// This is kept as a string rather than a bool, so the value stays as text and deciding
        /// what it means is left to the code that reads it.
        /// </summary>
        [DataMember(Name = "reboot-if-needed")]
        public string RebootIfNeeded { get; set; }

        [DataMember(Name = "launch-executable")]
        public string LaunchExecutable { get; set; }
    }

    [DataContract]
    public class JsonSccmLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonSccmLaunchParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonSccmLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonSccmLaunchRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonLocalLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonLocalLaunchRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonLocalLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonLocalLaunchParameters Parameters { get; set; }
    }

    /// <summary>
    /// Launch data carried by a virtual launch, by each of its dependencies, and outgoing inside
    /// JsonDownloadResponseData. Like the Citrix parameters, its keys use underscores rather than
    /// hyphens.
    /// </summary>
    [DataContract]
    public class JsonLaunchData
    {
        [DataMember(Name = "delivery_method_id")]
        public string DeliveryMethodId { get; set; }

        /// <summary>
        /// The wire key application_id is bound to a property named LicenseGuid, so this property
        /// returns whatever the sender placed under application_id.
        /// </summary>
        [DataMember(Name = "application_id")]
        public string LicenseGuid { get; set; }

        [DataMember(Name = "provision_id")]
        public string ProvisionId { get; set; }

        [DataMember(Name = "checksum")]
        public string Checksum { get; set; }

        [DataMember(Name = "user_identity")]
        public string UserIdentity { get; set; }

        [DataMember(Name = "upgrade_license_guid")]
        public string UpgradeLicenseGuid { get; set; }
    }

    /// <summary>
    /// One dependency of a virtual launch. It repeats most JsonVirtualLaunchParameters fields and
    /// adds application-type, but it has no base-url and no dependencies member, so dependency
    /// lists nest only one level deep.
    /// </summary>
    [DataContract]
    public class JsonLaunchDependency
    {
        public JsonLaunchDependency()
        {
            // Cannot have DefaultValueAttribute on nullable (we need the ability with this being a nullable)
            // Values that are not specified at deserialization cause the null value to be used, rather than sane defaults
            Initialized = null; // Default value for Initialized is null - use this to determine if the value is initialized or not
        }

        /// <summary>
        /// This has no DataMember attribute, so deserialization never sets it. A value other than
        /// null appears only when code assigns one, which lets null stand for a dependency not yet
        /// marked as initialized.
        /// </summary>
        public bool? Initialized { get; set; }

        [DataMember(Name = "application-type")]
        public string ApplicationType { get; set; }

        [DataMember(Name = "launch-url")]
        public string LaunchUrl { get; set; }

        [DataMember(Name = "application-guid")]
        public string ApplicationGuid { get; set; }

        [DataMember(Name = "license-guid")]
        public string LicenseGuid { get; set; }

        [DataMember(Name = "launch-agent")]
        public string LaunchAgent { get; set; }

        [DataMember(Name = "launch-command")]
        public string LaunchCommand { get; set; }

        [DataMember(Name = "launch-data")]
        public JsonLaunchData LaunchData { get; set; }

        [DataMember(Name = "upgrade")]
        public JsonVirtualLaunchUpgrade Upgrade { get; set; }
    }

    /// <summary>
    /// Parameters of a virtual launch. Upgrade carries a possible license change, and Dependencies
    /// lists further items, each with its own launch data and upgrade.
    /// </summary>
    [DataContract]
    public class JsonVirtualLaunchParameters
    {
        [DataMember(Name = "base-url")]
        public string BaseUrl { get; set; }

        [DataMember(Name = "launch-url")]
        public string LaunchUrl { get; set; }

        [DataMember(Name = "application-guid")]
        public string ApplicationGuid { get; set; }

        [DataMember(Name = "license-guid")]
        public string LicenseGuid { get; set; }

        [DataMember(Name = "launch-agent")]
        public string LaunchAgent { get; set; }

        [DataMember(Name = "launch-command")]
        public string LaunchCommand { get; set; }

        [DataMember(Name = "launch-data")]
        public JsonLaunchData LaunchData { get; set; }

        [DataMember(Name = "upgrade")]
        public JsonVirtualLaunchUpgrade Upgrade { get; set; }

        /// <summary>
        /// There is no initializer, so a missing dependencies key leaves this null rather than an
        /// empty array, and code that iterates it has to allow for null.
        /// </summary>
        [DataMember(Name = "dependencies")]
        public JsonLaunchDependency[] Dependencies { get; set; }
    }

    [DataContract]
    public class JsonLocalLaunchParameters
    {
        [DataMember(Name = "launch-exe")]
        public string LaunchExe { get; set; }

        [DataMember(Name = "launch-parameters")]
        public string LaunchParameters { get; set; }

        [DataMember(Name = "working-directory")]
        public string WorkingDirectory { get; set; }

        [DataMember(Name = "installer-key")]
        public string InstallerKey { get; set; }
    }

    [DataContract]
    public class JsonVirtualLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonVirtualLaunchParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonVirtualLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonVirtualLaunchRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonRequest : JsonIncomingRequest
    {
        /// <summary>
        /// This is typed as the base JsonRequestBody, which has no request-data member, so only
        /// institution-id, message-format, action and application-type are read. That is enough to
        /// inspect action and application-type without knowing what shape request-data has.
        /// </summary>
        [DataMember(Name = "client-action-request")]
        public new JsonRequestBody RequestBody { get; set; }
    }

    /// <summary>
    /// Values for the action field. They are static get-only properties, not const fields, so they
    /// work with == or Equals but cannot be used as case labels in a switch statement.
    /// </summary>
    public class JsonRequestTypes
    {
        public static string ValidateRequest
        {
            get { return "validate"; }
        }

        public static string LaunchRequest
        {
            get { return "application-launch"; }
        }

        public static string MultilaunchRequest
        {
            get { return "multi-launch"; }
        }

        public static string RetrieveMessage
        {
            get { return "retrieve-message"; }
        }
    }

    /// <summary>
    /// Values for the application-type field. String == compares ordinally and is case-sensitive,
    /// so for example Sccm would not equal the value sccm returned below.
    /// </summary>
    public class JsonLaunchRequestTypes
    {
        public static string LocalLaunch
        {
            get { return "local"; }
        }

        public static string LocalLaunchAppPath
        {
            get { return "local-app-path"; }
        }

        public static string LocalLaunchInstallerKey
        {
            get { return "local-installer-key"; }
        }

        public static string SccmLaunch
        {
            get { return "sccm"; }
        }

        public static string CloudpagingLaunch
        {
            // The property name and its wire value differ: a comparison against CloudpagingLaunch
            // matches the text jukebox, not cloudpaging.
            get { return "jukebox"; }
        }

        public static string ProtocolLaunch
        {
            get { return "protocol"; }
        }

        public static string ParallelsRdpLaunch
        {
            get { return "parallels-rdp-win"; }
        }

        public static string CitrixLaunch
        {
            get { return "citrix-resource"; }
        }
    }

    /// <summary>
    /// Values for JsonVirtualLaunchUpgrade.UpgradeType. That property is a plain string, so other
    /// text still deserializes, and handling it is left to whatever reads the upgrade.
    /// </summary>
    public class JsonVirtualLaunchUpgradeType
    {
        public static string ForcedUpgrade
        {
            get { return "forced"; }
        }

        public static string OptionalUpgrade
        {
            get { return "optional"; }
        }
    }

    [DataContract]
    public class JsonVirtualLaunchUpgrade
    {
        [DataMember(Name = "new-license-guid")]
        public string NewLicenseGuid { get; set; }

        [DataMember(Name = "upgrade-type")]
        public string UpgradeType { get; set; }
    }

    /// <summary>
    /// An outgoing message lookup. A new instance already holds a body with action
    /// get-request-message and an empty parameters object, so only RequestBody.Parameters.MessageId
    /// needs setting. For example, setting it to m1 serializes as message-request containing action
    /// get-request-message and request-data with message-id m1.
    /// </summary>
    [DataContract]
    public class JsonMessageRequest
    {
        public JsonMessageRequest()
        {
            RequestBody = new JsonMessageRequestBody();
        }
        [DataMember(Name = "message-request")]
        public JsonMessageRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonMessageRequestBody
    {
        public JsonMessageRequestBody()
        {
            Parameters = new JsonMessageRequestParameters();
            // This action is a literal rather than a property of one of the constant classes, so
            // changing its wire value means editing this line.
            Action = "get-request-message";
        }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "request-data")]
        public JsonMessageRequestParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonMessageRequestParameters
    {
        [DataMember(Name = "message-id")]
        public string MessageId { get; set; }
    }

    /// <summary>
    /// Values for JsonMessageResponseBody.Result. JsonInstitutionInformationResponseConstants
    /// returns the same two strings, so either class gives the same comparison result.
    /// </summary>
    public class JsonMessageResponseConstants
    {
        public static string Success
        {
            get { return "success"; }
        }

        public static string Failure
        {
            get { return "failure"; }
        }
    }

    /// <summary>
    /// A reply to a message lookup. Unlike the outgoing request it has no constructor, so
    /// ResponseBody, and Parameters inside it, are null whenever their keys are absent.
    /// </summary>
    [DataContract]
    public class JsonMessageResponse
    {
        [DataMember(Name = "message-response")]
        public JsonMessageResponseBody ResponseBody { get; set; }
    }

    [DataContract]
    public class JsonMessageResponseBody
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

        [DataMember(Name = "response-data")]
        public JsonMessageResponseParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonMessageResponseParameters
    {
        [DataMember(Name = "client-message")]
        public string ClientMessage { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// The outgoing JsonMessageRequest sends only message-id, but this incoming retrieve-message
    /// body also carries request-url next to it.
    /// </summary>
    [DataContract]
    public class JsonRetrieveMessageParameters
    {
        [DataMember(Name = "request-url")]
        public string RequestUrl { get; set; }
        [DataMember(Name = "message-id")]
        public string MessageId { get; set; }
    }

    [DataContract]
    public class JsonRetrieveMessageRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonRetrieveMessageRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonRetrieveMessageRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonRetrieveMessageParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonProtocolLaunchParameters
    {
        [DataMember(Name = "message")]
        public string Message { get; set; }
    }

    [DataContract]
    public class JsonProtocolLaunchRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonProtocolLaunchRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonProtocolLaunchRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonProtocolLaunchParameters Parameters { get; set; }
    }

    /// <summary>
    /// Body for the validate action, the value returned by JsonRequestTypes.ValidateRequest. Its
    /// request-data supplies session-id, return-url and base-url.
    /// </summary>
    [DataContract]
    public class JsonValidateRequestBody : JsonRequestBody
    {
        [DataMember(Name = "request-data")]
        public JsonValidateParameters Parameters { get; set; }
    }

    /// <summary>
    /// Empty base for outgoing messages. It adds no members, so a derived class's JSON contains
    /// only that class's own DataMember properties.
    /// </summary>
    [DataContract]
    public class JsonOutgoingRequest
    {
    }

    [DataContract]
    public class JsonValidateParameters
    {
        [DataMember(Name = "session-id")]
        public string SessionId { get; set; }

        [DataMember(Name = "return-url")]
        public string ReturnUrl { get; set; }

        [DataMember(Name = "base-url")]
        public string BaseUrl { get; set; }
    }

    [DataContract]
    public class JsonValidateRequest : JsonIncomingRequest
    {
        [DataMember(Name = "client-action-request")]
        public new JsonValidateRequestBody RequestBody { get; set; }
    }

    [DataContract]
    public class JsonLocalApplications
    {
        [DataMember(Name = "registered-exes")]
        public string[] RegisteredExes { get; set; }

        [DataMember(Name = "installer-keys")]
        public string[] InstallerKeys { get; set; }
    }

    [DataContract]
    public class JsonCitrixInfo
    {
        /// <summary>
        /// This is a plain bool, so an absent key and an explicit false both read as false.
        /// </summary>
        [DataMember(Name = "receiver-installed")]
        public bool ReceiverInstalled { get; set; }

        [DataMember(Name = "receiver-version")]
        public string ReceiverVersion { get; set; }

        /// <summary>
        /// There is no initializer, so this stays null until a dictionary is assigned.
        /// </summary>
        [DataMember(Name = "available-resources")]
        public System.Collections.Generic.Dictionary<string, string[]> AvailableResources { get; set; }
    }

    [DataContract]
    public class JsonLaunchResponse
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

        [DataMember(Name = "response-data")]
        public JsonLaunchResponseData ResponseData { get; set; }
    }

    [DataContract]
    public class JsonLaunchResponseData
    {
        [DataMember(Name = "token-contents")]
        public string TokenContents { get; set; }

        [DataMember(Name = "cp-application-guid")]
        public string CpApplicationGuid { get; set; }

        /// <summary>
        /// This is a plain int, so an absent content-length reads as 0, the same as an explicit
        /// zero, and values beyond the int range cannot be held.
        /// </summary>
        [DataMember(Name = "content-length")]
        public int ContentLength { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }

    [DataContract]
    public class JsonLaunchServerResponse
    {
        /// <summary>
        /// Wraps a JsonLaunchResponse under the key jukebox-launch-response. The same word is the
        /// wire value of JsonLaunchRequestTypes.CloudpagingLaunch.
        /// </summary>
        [DataMember(Name = "jukebox-launch-response")]
        public JsonLaunchResponse LaunchResponse { get; set; }
    }

    [DataContract]
    public class JsonSccmInfo
    {
        [DataMember(Name = "sccm-installed")]
        public bool SccmInstalled { get; set; }

        [DataMember(Name = "available-applications")]
        public string[] AvailableApplications { get; set; }
    }

    /// <summary>
    /// The client-action-response sent inside JsonDownloadTokenRequest, pairing the launch data
    /// with device information and a timestamp.
    /// </summary>
    [DataContract]
    public class JsonClientActionResponseDownload
    {
        [DataMember(Name = "action")]
        public string Action { get; set; }
        [DataMember(Name = "response-data")]
        public JsonDownloadResponseData ResponseData { get; set; }
        /// <summary>
        /// The sender assigns this value. If it is never set, it serializes as 0.
        /// </summary>
        [DataMember(Name = "timestamp")]
        public long Timestamp { get; set; }
    }

    [DataContract]
    public class JsonAdditionalInfo
    {
        [DataMember(Name = "sccm-info")]
        public JsonSccmInfo JsonSccmInfo { get; set; }

        [DataMember(Name = "local-applications")]
        public JsonLocalApplications LocalApplications { get; set; }

        [DataMember(Name = "citrix-info")]
        public JsonCitrixInfo JsonCitrixInfo { get; set; }
    }

    [DataContract]
    public class JsonDownloadResponseData
    {
        [DataMember(Name = "launch-data")]
        public JsonLaunchData LaunchData { get; set; }

        [DataMember(Name = "device-info")]
        public JsonDeviceInfo DeviceInfo { get; set; }
    }

    /// <summary>
    /// An outgoing download token request. It has no constructor, so ClientActionResponse and
    /// everything inside it stay null until the caller builds them.
    /// </summary>
    [DataContract]
    public class JsonDownloadTokenRequest : JsonOutgoingRequest
    {
        [DataMember(Name = "client-action-response")]
        public JsonClientActionResponseDownload ClientActionResponse { get; set; }
    }

    /// <summary>
    /// The same two strings as JsonMessageResponseConstants, here used for the result of an
    /// institution-information response.
    /// </summary>
    public class JsonInstitutionInformationResponseConstants
    {
        public static string Success
        {
            get { return "success"; }
        }

        public static string Failure
        {
            get { return "failure"; }
        }
    }

    /// <summary>
    /// The non-generic institution response, which carries only result. The generic
    /// JsonInstitutionInformationResponse&lt;T&gt; below shares the key institution-response and
    /// adds a typed response-data, and C# tells the two apart by their number of type parameters.
    /// </summary>
    [DataContract]
    public class JsonInstitutionInformationResponse
    {
        public JsonInstitutionInformationResponse()
        {
            InstitutionResponse = new JsonInstitutionInformationResponseParameters();
        }

        [DataMember(Name = "institution-response")]
        public JsonInstitutionInformationResponseParameters InstitutionResponse { get; set; }
    }

    [DataContract]
    public class JsonInstitutionInformationResponseParameters
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

    }

    /// <summary>
    /// For example,
    /// JsonInstitutionInformationResponse&lt;JsonInstitutionInformationResponseData&gt; reads
    /// institution-response with result success and a response-data holding jallatia-url, code and
    /// message, so InstitutionResponse.ResponseData.JallaTiaUrl returns that URL.
    /// </summary>
    [DataContract]
    public class JsonInstitutionInformationResponse<T>
    {
        public JsonInstitutionInformationResponse()
        {
            InstitutionResponse = new JsonInstitutionInformationResponseParameters<T>();
        }

        [DataMember(Name = "institution-response")]
        public JsonInstitutionInformationResponseParameters<T> InstitutionResponse { get; set; }
    }

    [DataContract]
    public class JsonInstitutionInformationResponseParameters<T>
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

        /// <summary>
        /// The type argument T decides the shape of response-data. If T is a reference type and the
        /// key is absent, this property is null.
        /// </summary>
        [DataMember(Name = "response-data")]
        public T ResponseData { get; set; }

    }

    [DataContract]
    public class JsonInstitutionInformationResponseData
    {
        [DataMember(Name = "jallatia-url")]
        public string JallaTiaUrl { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }

    [DataContract]
    public class JsonCurrentVersionInfo
    {
        [DataMember(Name = "app-manager-win")]
        public string AppManager { get; set; }

        [DataMember(Name = "cloudpaging")]
        public string Cloudpaging { get; set; }
    }

    public class JsonInstitutionInformationRequestConstants
    {
        public static string GetDetails
        {
            get { return "get-details"; }
        }
    }

    [DataContract]
    public class JsonInstitutionInformationRequest
    {
        /// <summary>
        /// Constructing an instance builds the whole tree: institution-request with action
        /// get-details and an empty request-data. A caller then sets only
        /// InstitutionRequest.RequestData.InstitutionId.
        /// </summary>
        public JsonInstitutionInformationRequest()
        {
            InstitutionRequest = new JsonInstitutionInformationRequestParameters();
        }

        [DataMember(Name = "institution-request")]
        public JsonInstitutionInformationRequestParameters InstitutionRequest { get; set; }
    }

    [DataContract]
    public class JsonInstitutionInformationRequestParameters
    {
        /// <summary>
        /// Action comes from JsonInstitutionInformationRequestConstants.GetDetails, so it goes out
        /// as get-details unless a caller overwrites it.
        /// </summary>
        public JsonInstitutionInformationRequestParameters()
        {
            Action = JsonInstitutionInformationRequestConstants.GetDetails;
            RequestData = new JsonInstitutionInformationRequestData();
        }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "request-data")]
        public JsonInstitutionInformationRequestData RequestData { get; set; }
    }

    [DataContract]
    public class JsonInstitutionInformationRequestData
    {
        [DataMember(Name = "institution-id")]
        public string InstitutionId { get; set; }
    }

    public class JsonVersionRequestConstants
    {
        public static string GetVersionInfo
        {
            get { return "get-version-info"; }
        }
    }

    [DataContract]
    public class JsonVersionRequest : JsonOutgoingRequest
    {
        /// <summary>
        /// Calling new JsonVersionRequest() yields version-request with action get-version-info and
        /// a request-data that already holds a JsonCurrentVersionInfo. Only InstitutionId and the
        /// two version strings, app-manager-win and cloudpaging, remain to be filled, and any left
        /// unset go out as null.
        /// </summary>
        public JsonVersionRequest()
        {
            VersionRequestData = new JsonVersionRequestData();
        }

        [DataMember(Name = "version-request")]
        public JsonVersionRequestData VersionRequestData { get; set; }
    }

    [DataContract]
    public class JsonVersionRequestData
    {
        public JsonVersionRequestData()
        {
            Action = JsonVersionRequestConstants.GetVersionInfo;
            Parameters = new JsonVersionRequestParameters();
        }

        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "request-data")]
        public JsonVersionRequestParameters Parameters { get; set; }
    }

    [DataContract]
    public class JsonVersionRequestParameters
    {
        public JsonVersionRequestParameters()
        {
            CurrentVersionInfo = new JsonCurrentVersionInfo();
        }

        [DataMember(Name = "institution-id")]
        public string InstitutionId { get; set; }

        [DataMember(Name = "current-version-info")]
        public JsonCurrentVersionInfo CurrentVersionInfo { get; set; }
    }

    /// <summary>
    /// A generic upgrade reply in which T fixes the shape of response-data. The non-generic form
    /// below exposes only result to the serializer.
    /// </summary>
    [DataContract]
    public class JsonUpgradeResponse <T>
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

        [DataMember(Name = "response-data")]
        public T ResponseData { get; set; }
    }

    [DataContract]
    public class JsonUpgradeResponse
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }
        /// <summary>
        /// This property has no DataMember attribute, so it lies outside the data contract and is
        /// neither filled from nor written to JSON. Only result crosses the wire for this class.
        /// </summary>
        public JsonUpgradeResponseData ResponseData { get; set; }
    }

    /// <summary>
    /// Installation modes, on-demand and pre-deploy, returned as static string properties in the
    /// same style as the other constant classes.
    /// </summary>
    public class JsonUpgradeAppInstallationType
    {
        public static string OnDemand
        {
            get { return "on-demand"; }
        }

        public static string PreDeploy
        {
            get { return "pre-deploy"; }
        }
    }

    /// <summary>
    /// Download addresses keyed by architecture: x64 maps to Link64 and x86 maps to Link86. Either
    /// property is null when its key is missing.
    /// </summary>
    [DataContract]
    public class DownloadLinks
    {
        [DataMember(Name = "x64")]
        public string Link64 { get; set; }

        [DataMember(Name = "x86")]
        public string Link86 { get; set; }
    }
}
