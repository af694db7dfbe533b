/*
 * Forms the body of an upgrade reply, holding one JsonUpgradeAppData per product key plus a code
 * and a message. The serializer does not require any product block, so a key missing from the
 * payload leaves that property null, and callers must check before use.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonUpgradeResponseData
    {
        [DataMember(Name = "app-manager-win")]
        public JsonUpgradeAppData AppManager { get; set; }
        [DataMember(Name = "app-manager-updater-win")]
        public JsonUpgradeAppData AppManagerUpdater { get; set; }

        [DataMember(Name = "cloudpaging")]
        public JsonUpgradeAppData Cloudpaging { get; set; }
        /// <summary>
        /// The Windows and Mac variants are separate keys that share the same shape.
        /// </summary>
        [DataMember(Name = "vmware-view-win")]
        public JsonUpgradeAppData VmwareViewWin { get; set; }
        [DataMember(Name = "vmware-view-mac")]
        public JsonUpgradeAppData VmwareViewMac { get; set; }
        [DataMember(Name = "parallels-rdp-win")]
        public JsonUpgradeAppData ParallelsRdpWin { get; set; }
        [DataMember(Name = "parallels-rdp-mac")]
        public JsonUpgradeAppData ParallelsRdpMac { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }
    }
}
