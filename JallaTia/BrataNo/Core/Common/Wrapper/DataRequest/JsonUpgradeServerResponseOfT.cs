/*
 * Generic twin of the non-generic wrapper, reading the same "version-response" key into
 * JsonUpgradeResponse<T>.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonUpgradeServerResponse<T>
    {
        [DataMember(Name = "version-response")]
        public JsonUpgradeResponse<T> VersionData { get; set; }
    }
}
