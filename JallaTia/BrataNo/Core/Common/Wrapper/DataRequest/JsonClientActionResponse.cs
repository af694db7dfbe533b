/*
 * Carries an action name, its result text and the related validation data, each serialized under
 * the hyphenated key given in its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonClientActionResponse
    {
        [DataMember(Name = "action")]
        public string Action { get; set; }

        [DataMember(Name = "result")]
        public string Result { get; set; }

        [DataMember(Name = "response-data")]
        public JsonValidationData JsonValidationData { get; set; }
    }
}
