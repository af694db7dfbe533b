/*
 * Holds version details for one upgradable component: how it is installed, its latest and minimum
 * version strings, and its download links.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonUpgradeAppData
    {
        [DataMember(Name = "installation-type")]
        public string InstallationType { get; set; }

        [DataMember(Name = "latest-version")]
        public string LatestVersion { get; set; }

        [DataMember(Name = "minimum-version")]
        public string MinimumVersion { get; set; }

        [DataMember(Name = "download-urls")]
        public DownloadLinks Links { get; set; }
    }
}
