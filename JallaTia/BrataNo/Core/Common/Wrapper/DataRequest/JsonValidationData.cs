/*
 * Validation payload that ties a session id to device details, additional info and a message, each
 * nested object serialized under its own hyphenated key.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonValidationData
    {
        [DataMember(Name = "session-id")]
        public string SessionId { get; set; }

        [DataMember(Name = "device-info")]
        public JsonDeviceInfo JsonDeviceInfo { get; set; }

        [DataMember(Name = "additional-info")]
        public JsonAdditionalInfo JsonAdditionalInfo { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
