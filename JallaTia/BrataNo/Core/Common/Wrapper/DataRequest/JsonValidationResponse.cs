/*
 * Validation reply holding a result string and a response-data object that carries the institution
 * id, message and code.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonValidationResponse
    {
        [DataMember(Name = "result")]
        public string Result { get; set; }

        [DataMember(Name = "response-data")]
        public JsonValidationResponseData ResponseData { get; set; }
    }
}
