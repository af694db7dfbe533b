/*
 * Outer wrapper whose single "version-response" key holds the upgrade response body.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonUpgradeServerResponse
    {
        [DataMember(Name = "version-response")]
        public JsonUpgradeResponse VersionData { get; set; }
    }
}
