/*
 * Describes the client device and the logged-on user as a data contract, with each property mapped
 * to the hyphenated key named in its DataMember attribute.
 */
using System.Runtime.Serialization;

namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    [DataContract]
    public class JsonDeviceInfo
    {
        [DataMember(Name = "device-id")]
        public string DeviceId { get; set; }

        [DataMember(Name = "device-name")]
        public string DeviceName { get; set; }

        [DataMember(Name = "device-type")]
        public string DeviceType { get; set; }

        [DataMember(Name = "device-local-ip")]
        public string DeviceLocalIp { get; set; }

        [DataMember(Name = "logon-domain")]
        public string LogonDomain { get; set; }

        [DataMember(Name = "logon-username")]
        public string LogonUsername { get; set; }

        [DataMember(Name = "os-category")]
        public string OsCategory { get; set; }

        [DataMember(Name = "os-version")]
        public string OsVersion { get; set; }

        [DataMember(Name = "os-type")]
        public string OsType { get; set; }

        /// <summary>
        /// Unlike the other members this is an int, so it is written as a JSON number, and a
        /// payload without this key leaves it at 0 rather than null.
        /// </summary>
        [DataMember(Name = "os-architecture")]
        public int OsArchitecture { get; set; }

        /// <summary>
        /// These flags are strings like the rest, so they are serialized as text rather than as
        /// JSON booleans.
        /// </summary>
        [DataMember(Name = "institution-owned")]
        public string InstitutionOwned { get; set; }

        [DataMember(Name = "on-site-override")]
        public string OnSiteOverride { get; set; }
    }
}
