/*
 * Outgoing request that adds a client action response and a numeric timestamp to the members
 * inherited from JsonOutgoingRequest.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonValidationDataRequest : JsonOutgoingRequest
    {
        [DataMember(Name = "client-action-response")]
        public JsonClientActionResponse ClientActionResponse { get; set; }

        [DataMember(Name = "timestamp")]
        public long Timestamp { get; set; }
    }
}
