/*
 * Top-level envelope whose only key, "validation-response", wraps the result and the response
 * data.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonValidationServerResponse
    {
        [DataMember(Name = "validation-response")]
        public JsonValidationResponse ValidationResponse { get; set; }
    }
}
