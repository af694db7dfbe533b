// Stand-in for the WMI service behind System.Management: runs the WQL queries JallaTia makes.
// Win32_OperatingSystem, Win32_ComputerSystem, Win32_Processor, Win32_LogicalDisk and Win32_Process
// are answered from this machine; root\ccm sms_client and root\ccm\clientsdk CCM_Application from
// the file that stands for the SCCM client's state (SCCM_CLIENT_FILE, default /var/lib/sccm/client.xml):
//   <SccmClient ClientVersion="5.00.9078.1000">
//     <CCM_Application Id="..." Revision="1" FullName="..." InstallState="NotInstalled"
//                      EvaluationState="1" InProgressActions="install" />
//   </SccmClient>
// An application with no in-progress actions has no InProgressActions attribute; WMI gives null for it.
// No file means no SCCM client.
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace System.Management
{
    internal static class WmiProvider
    {
        private static readonly Regex Wql = new Regex(
            @"^\s*SELECT\s+.+?\s+FROM\s+(?<class>\w+)(\s+WHERE\s+(?<property>\w+)\s*=\s*('(?<text>(\\.|[^'\\])*)'|(?<number>\S+)))?\s*$",
            RegexOptions.IgnoreCase);

        private static readonly object SccmLock = new object();

        public static string SccmClientFile
        {
            get { return Environment.GetEnvironmentVariable("SCCM_CLIENT_FILE") ?? "/var/lib/sccm/client.xml"; }
        }

        public static List<ManagementBaseObject> Query(string scope, string query)
        {
            var match = Wql.Match(query);
            if (!match.Success)
            {
                throw new ManagementException("Invalid query: " + query);
            }

            var className = match.Groups["class"].Value;
            var rows = Rows(scope.ToLowerInvariant().TrimStart('\\', '.'), className.ToLowerInvariant());
            if (match.Groups["property"].Success)
            {
                var property = match.Groups["property"].Value;
                var wanted = match.Groups["text"].Success
                    ? match.Groups["text"].Value.Replace("\\'", "'").Replace("\\\\", "\\")
                    : match.Groups["number"].Value;
                rows = rows.Where(r => r.ContainsKey(property) &&
                    string.Equals(Convert.ToString(r[property]), wanted, StringComparison.OrdinalIgnoreCase)).ToList();
            }
            return rows.Select(r => (ManagementBaseObject)new ManagementObject(className, r)).ToList();
        }

        private static List<Dictionary<string, object>> Rows(string scope, string className)
        {
            switch (scope + ":" + className)
            {
                case @"root\cimv2:win32_operatingsystem":
                    return One(new Dictionary<string, object>
                    {
                        { "OSArchitecture", Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit" },
                        { "Version", Environment.OSVersion.Version.ToString() },
                        { "ProductType", 1u }
                    });
                case @"root\cimv2:win32_computersystem":
                    var domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                    return One(new Dictionary<string, object>
                    {
                        { "UserName", Environment.UserDomainName + "\\" + Environment.UserName },
                        { "Domain", string.IsNullOrEmpty(domain) || domain == "(none)" ? "WORKGROUP" : domain }
                    });
                case @"root\cimv2:win32_processor":
                    return One(new Dictionary<string, object> { { "ProcessorId", ProcessorId() } });
                case @"root\cimv2:win32_logicaldisk":
                    return DriveInfo.GetDrives().Where(d => d.IsReady).Select(d => new Dictionary<string, object>
                    {
                        { "DriveType", d.DriveType == DriveType.Fixed ? 3u : 0u },
                        { "VolumeSerialNumber", ((uint)StableHash(d.Name + d.DriveFormat)).ToString("X8") },
                        { "Size", (ulong)d.TotalSize }
                    }).ToList();
                case @"root\cimv2:win32_process":
                    return Process.GetProcesses().Select(p => new Dictionary<string, object>
                    {
                        { "Name", p.ProcessName + ".exe" },
                        { "ProcessId", (uint)p.Id }
                    }).ToList();
                case @"root\ccm:sms_client":
                    return One(new Dictionary<string, object> { { "ClientVersion", (string)LoadSccm().Root.Attribute("ClientVersion") } });
                case @"root\ccm\clientsdk:ccm_application":
                    return LoadSccm().Root.Elements("CCM_Application").Select(ApplicationRow).ToList();
                default:
                    throw new ManagementException("Invalid class " + className + " in " + scope);
            }
        }

        private static List<Dictionary<string, object>> One(Dictionary<string, object> row)
        {
            return new List<Dictionary<string, object>> { row };
        }

        private static Dictionary<string, object> ApplicationRow(XElement application)
        {
            var row = application.Attributes().ToDictionary(a => a.Name.LocalName, a => (object)a.Value, StringComparer.OrdinalIgnoreCase);
            row["InProgressActions"] = ((string)application.Attribute("InProgressActions"))?
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            return row;
        }

        private static XDocument LoadSccm()
        {
            lock (SccmLock)
            {
                if (!File.Exists(SccmClientFile))
                {
                    throw new ManagementException("Invalid namespace: no SCCM client on this machine");
                }
                return XDocument.Load(SccmClientFile);
            }
        }

        private static string ProcessorId()
        {
            if (!File.Exists("/proc/cpuinfo"))
            {
                return null;
            }
            var fields = File.ReadLines("/proc/cpuinfo").TakeWhile(l => l.Trim().Length > 0)
                .Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2)
                .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
            Func<string, int> number = key => fields.ContainsKey(key) && int.TryParse(fields[key], out var n) ? n : 0;
            return string.Format("{0:X4}{1:X4}{2:X4}", number("cpu family"), number("model"), number("stepping"));
        }

        private static int StableHash(string text)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var c in text)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        /// <summary>Win32_Process.GetOwner: the user from /proc and no Windows domain.</summary>
        public static object InvokeInstanceMethod(ManagementObject target, string methodName, object[] args)
        {
            if (target.ClassName.Equals("Win32_Process", StringComparison.OrdinalIgnoreCase) && methodName == "GetOwner")
            {
                var status = "/proc/" + target["ProcessId"] + "/status";
                var uid = File.Exists(status) ? File.ReadLines(status).First(l => l.StartsWith("Uid:")).Split('\t')[1] : null;
                args[0] = File.ReadLines("/etc/passwd").Select(l => l.Split(':')).Where(f => f.Length > 2 && f[2] == uid)
                    .Select(f => f[0]).FirstOrDefault();
                args[1] = string.Empty;
                return args[0] == null ? 2u : 0u;
            }
            throw new ManagementException("Method not found: " + methodName);
        }

        /// <summary>CCM_Application.Install: marks the application installed in the SCCM client's file.</summary>
        public static ManagementStatus InvokeClassMethod(string scope, string className, string methodName, ManagementBaseObject inParameters)
        {
            if (!className.Equals("CCM_Application", StringComparison.OrdinalIgnoreCase) || methodName != "Install")
            {
                throw new ManagementException("Method not found: " + className + "." + methodName);
            }
            lock (SccmLock)
            {
                var state = LoadSccm();
                var application = state.Root.Elements("CCM_Application")
                    .FirstOrDefault(a => (string)a.Attribute("Id") == Convert.ToString(inParameters["Id"]));
                if (application == null)
                {
                    return ManagementStatus.NotFound;
                }
                application.SetAttributeValue("InstallState", "Installed");
                application.SetAttributeValue("EvaluationState", "3");
                state.Save(SccmClientFile);
                return ManagementStatus.NoError;
            }
        }
    }
}
