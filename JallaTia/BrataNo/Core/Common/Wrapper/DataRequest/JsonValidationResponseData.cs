/*
 * Body of a validation reply, giving the institution id plus a message and a code; any key missing
 * from the payload leaves its string null.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonValidationResponseData
    {
        [DataMember(Name = "institution-id")]
        public string InstitutionId { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }
    }
}
