/*
 * Collects a description of the local Windows machine for a JsonDeviceInfo, and lists which
 * installed applications are registered in the registry. GatherMachineInfo reads two flags from
 * the registry, then gets the logged-on user and domain through WMI, decides laptop or not from
 * power capabilities, reads OS data, and builds a hashed device ID. It finishes with a local IPv4
 * address. The device ID comes from GetMachineId, which mixes processor IDs, fixed-disk serials
 * and sizes, and a stored GUID. When that GUID is missing or invalid, the local service reached
 * through serviceChannelFactory is asked to create one. GetLocalApplications runs apart from all
 * this and shares only the Logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using BrataNo.Core.Common;
using BrataNo.Core.Common.RegistryAccess;
using BrataNo.Core.Common.Wrapper;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Logger;

namespace Utilities.MachineInfo
{
    public class MachineInfo
    {
        private const string X86 = "32-bit";
        /// <summary>
        /// Compared for exact equality with the WMI OSArchitecture string in GatherMachineInfo; any
        /// other text makes the code fall back to Environment.Is64BitOperatingSystem.
        /// </summary>
        private const string X64 = "64-bit";
        private const string WindowsOsCategory = "windows";

        /// <summary>
        /// The registry flags are normalized to exactly these two strings: anything other than "1"
        /// is reported as "0".
        /// </summary>
        private const string TrueStringValue = "1";
        private const string FalseStringValue = "0";

        private const string IdentifierSalt = "<IDENTIFIER_SALT>";
        private const string ValidationSalt = "<VALIDATION_SALT>";
        private const string ValidationLocation = "/appj/user-session/validate";

        /// <summary>
        /// Built once in the constructor; each device-ID attempt in GatherMachineInfo opens a fresh
        /// channel from it, so a failed channel is not reused on retry.
        /// </summary>
        private ChannelFactory<IUpdaterContract> serviceChannelFactory;

        /// <summary>
        /// Static, so every instance shares it; each GatherMachineInfo call overwrites it through
        /// GetPwrCapabilities before reading it.
        /// </summary>
        private static SYSTEM_POWER_CAPABILITIES spc;

        /// <summary>
        /// The native boolean result is marshalled as one byte; callers here ignore it and read
        /// only the out struct.
        /// </summary>
        [DllImport("powrprof.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool GetPwrCapabilities(out SYSTEM_POWER_CAPABILITIES systemPowerCapabilites);

        public ILogger Logger { get; set; }

        public MachineInfo(ILogger logger)
        {
            Logger = logger;
            serviceChannelFactory = GetServiceChannelFactory();
        }

        /// <summary>
        /// Targets a fixed named pipe on this machine, with 15-minute open, close, send and receive
        /// timeouts, so a stalled service call can block the device-ID step for that long.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            return new ChannelFactory<IUpdaterContract>(new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0, 15, 0),
                SendTimeout = new TimeSpan(0, 15, 0)
            }, new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService"));
        }

        /// <summary>
        /// Returns only the registry subkey names, not the paths; each of the two lists is filled
        /// or set to null on its own, so one failing search does not empty the other.
        /// </summary>
        public JsonLocalApplications GetLocalApplications()
        {
            var applications = new JsonLocalApplications();

            Dictionary<string, string> results = null;
            var appPathsKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
            var appUninstallKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
            var installPathKeyName = @"InstallLocation";

            try
            {
                // A null value name makes SearchRegistryKey read each App Paths subkey's default
                // (unnamed) value, which holds the executable path.
                results = FindLocallyInstalledApps(appPathsKeyName, null);
                applications.RegisteredExes = results.Keys.ToArray();
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception was caught while searching App Paths key.", ex);
                applications.RegisteredExes = null;
            }

            try
            {
                // For Uninstall entries the InstallLocation value is checked instead, and that
                // value is a folder, which is why directories count as found too.
                results = FindLocallyInstalledApps(appUninstallKeyName, installPathKeyName);
                applications.InstallerKeys = results.Keys.ToArray();
            }
            catch (Exception ex)
            {
                Logger.LogException(this, "Exception was caught while searching Uninstall key.", ex);
                applications.InstallerKeys = null;
            }

            return applications;
        }

        /// <summary>
        /// Keeps only entries whose path exists on disk as a file or a directory; the key is the
        /// subkey name.
        /// </summary>
        private Dictionary<string, string> FindLocallyInstalledApps(string keyName, string searchValue)
        {
            var results = new Dictionary<string, string>();

            // On a 64-bit OS both registry views are read. The 32-bit view is read second, so when
            // the same subkey name exists in both with a valid path, the 32-bit path overwrites
            // the 64-bit one.
            if (Environment.Is64BitOperatingSystem)
            {
                var foundRecordsx64 = SearchRegistryKey(keyName, searchValue, RegistryView.Registry64);
                foreach (var foundRecord in foundRecordsx64)
                {
                    if (File.Exists(foundRecord.Value) || Directory.Exists(foundRecord.Value))
                    {
                        results[foundRecord.Key] = foundRecord.Value;
                    }
                }

                var foundRecordsx32 = SearchRegistryKey(keyName, searchValue, RegistryView.Registry32);
                foreach (var foundRecord in foundRecordsx32)
                {
                    if (File.Exists(foundRecord.Value) || Directory.Exists(foundRecord.Value))
                    {
                        results[foundRecord.Key] = foundRecord.Value;
                    }
                }
            }
            else
            {
                var foundRecordsDefault = SearchRegistryKey(keyName, searchValue, RegistryView.Default);
                foreach (var foundRecord in foundRecordsDefault)
                {
                    if (File.Exists(foundRecord.Value) || Directory.Exists(foundRecord.Value))
                    {
                        results[foundRecord.Key] = foundRecord.Value;
                    }
                }
            }

            return results;
        }

        /// <summary>
        /// Walks every direct subkey of HKLM\searchKey in the given view and maps subkey name to
        /// the prepared value of searchValue. Subkeys that cannot be opened, lack the value, or
        /// hold only whitespace are skipped. An empty dictionary comes back when the key itself is
        /// missing.
        /// </summary>
        private Dictionary<string, string> SearchRegistryKey(string searchKey, string searchValue, RegistryView registryView)
        {
            var foundApps = new Dictionary<string, string>();

            using (var localMachine = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            {
                if (localMachine != null)
                {
                    using (var appPathsKey = localMachine.OpenSubKey(searchKey))
                    {
                        if (appPathsKey != null)
                        {
                            var subkeyNames = appPathsKey.GetSubKeyNames();
                            Logger.LogInformation(this, "In key: " + searchKey + " there are " + subkeyNames.Length + " subkeys.");
                            foreach (var subkeyName in subkeyNames)
                            {
                                using (var appKey = appPathsKey.OpenSubKey(subkeyName))
                                {
                                    if (appKey != null)
                                    {
                                        var value = appKey.GetValue(searchValue);
                                        if (value != null)
                                        {
                                            var path = value.ToString();
                                            if (!string.IsNullOrWhiteSpace(path))
                                            {
                                                // Assigning by index rather than Add means a
                                                // repeated subkey name replaces the earlier entry
                                                // instead of throwing.
                                                foundApps[subkeyName] = preparePath(path);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return foundApps;
        }

        /// <summary>
        /// Expands environment variables first, then strips quotes from both ends. Example:
        /// "\"%ProgramFiles%\\App\\app.exe\"" becomes C:\Program Files\App\app.exe on a default
        /// install, which File.Exists can then test.
        /// </summary>
        private string preparePath(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            path = path.Trim('"');
            return path;
        }

        /// <summary>
        /// Throws if no device ID could be produced after all attempts; a DNS failure in
        /// GetLocalIPv4 also escapes from here.
        /// </summary>
        public JsonDeviceInfo GatherMachineInfo()
        {
            var machineInfo = new JsonDeviceInfo();

            var institutionOwned = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixHubKey,
                RegistryConstants.InstitutionOwned);
            // A missing value and any value other than exactly "1" (for example "true" or "01")
            // are both treated as false.
            if (institutionOwned == null || !institutionOwned.Equals(TrueStringValue))
            {
                Logger.LogInformation(this, "Failed to read InstitutionOwned property from registry. Using default - false.");
                institutionOwned = FalseStringValue;
            }
            machineInfo.InstitutionOwned = institutionOwned;

            var onSiteOverride = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixHubKey,
                RegistryConstants.OnSiteOverride);
            if (onSiteOverride == null || !onSiteOverride.Equals(TrueStringValue))
            {
                Logger.LogInformation(this, "Failed to read OnSiteOverride property from registry. Using default - false.");
                onSiteOverride = FalseStringValue;
            }
            machineInfo.OnSiteOverride = onSiteOverride;

            Logger.LogInformation(this, "Getting username and logon domain info.");
            machineInfo.LogonUsername = GetUsername();
            machineInfo.LogonDomain = GetDomain();

            machineInfo.DeviceName = Environment.MachineName;

            // Determine if device is a laptop
            machineInfo.DeviceType = "";
            // DeviceType becomes "laptop" only when both a lid and system batteries are reported;
            // a desktop with a UPS battery but no lid stays an empty string.
            GetPwrCapabilities(out spc);
            if (spc.LidPresent && spc.SystemBatteriesPresent)
            {
                machineInfo.DeviceType = "laptop";
            }

            Logger.LogInformation(this, "Fetching OS data.");
            var osArch = string.Empty;
            var osVer = string.Empty;
            var osType = string.Empty;

            // Values from every returned instance are concatenated; with the usual single instance
            // this is just that instance's value, and with none all three strings stay empty.
            using (var searcher = new ManagementObjectSearcher("SELECT OSArchitecture, Version, ProductType FROM Win32_OperatingSystem"))
            {
                using var coll = searcher.Get();
                Logger.LogInformation(this, "Returned operating system info...");
                foreach (var val in coll)
                {
                    var archValue = val.Properties["OSArchitecture"].Value;
                    if (archValue == null) { archValue = string.Empty; }
                    var versionValue = val.Properties["Version"].Value;
                    if (versionValue == null) { versionValue = string.Empty; }
                    var typeValue = val.Properties["ProductType"].Value;
                    if (typeValue == null) { typeValue = string.Empty; }

                    osArch += archValue.ToString();
                    osVer += versionValue.ToString();
                    osType += typeValue.ToString();
                }
            }

            machineInfo.OsCategory = WindowsOsCategory;
            machineInfo.OsVersion = osVer;
            machineInfo.OsType = osType;

            // 1 means 64-bit and 0 means 32-bit. WMI reporting "64-bit" decides it directly; an
            // empty or differently worded value falls back to the OS flag.
            if (!osArch.Equals(X64))
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    machineInfo.OsArchitecture = 1;
                }
                else
                {
                    machineInfo.OsArchitecture = 0;
                }
            }
            else
            {
                machineInfo.OsArchitecture = 1;
            }

            Logger.LogInformation(this, "Generating machine ID.");

            // The loop below runs retries + 1 times, so up to 4 attempts, each failure followed by
            // a random 1–99 ms sleep; a success breaks before sleeping.
            var retries = 3;
            var random = new Random();
            var randomSeed = 0;
            var minBackoff = 1;
            var maxBackoff = 100;

            for (int i = 0; i <= retries; i++)
            {
                try
                {
                    // A new channel is created per attempt, so a channel faulted by a failed call
                    // is not reused on retry.
                    machineInfo.DeviceId = GetMachineId(osVer, serviceChannelFactory.CreateChannel());
                    break;
                }
                catch (Exception e)
                {
                    Logger.LogWarning(this, "Failed to generate machineId. Retrying: " + (i + 1) + " Exception is: " + e);
                }

                randomSeed = random.Next(minBackoff, maxBackoff);
                Thread.Sleep(randomSeed);
            }

            // DeviceId stays null when every attempt threw, because it is set only on success.
            if (string.IsNullOrEmpty(machineInfo.DeviceId))
            {
                throw new Exception("Repeatedly failed to generate machine id.");
            }

            Logger.LogInformation(this, "Detecting IP address.");
            machineInfo.DeviceLocalIp = GetLocalIPv4();
            Logger.LogInformation(this, "Local ip: " + machineInfo.DeviceLocalIp);

            return machineInfo;
        }

        private string GetUsername()
        {
            var computerName = string.Empty;
            using (var searcher = new ManagementObjectSearcher(
                    "SELECT UserName FROM Win32_ComputerSystem"))
            {
                using var coll = searcher.Get();
                foreach (var val in coll)
                {
                    var val2 = val["UserName"];
                    if (val2 == null) { val2 = string.Empty; }
                    computerName += val2.ToString();
                }

                Logger.LogInformation(this, "Returned username info (WMI): " + computerName);
            }

            if (string.IsNullOrEmpty(computerName))
            {
                computerName = Environment.UserDomainName + "\\" + Environment.UserName;
                Logger.LogInformation(this, "Returned username info (Environment): " + computerName);
            }

            return computerName;
        }

        /// <summary>
        /// Returns the concatenated Domain value of every Win32_ComputerSystem instance, or an
        /// empty string if none is returned.
        /// </summary>
        private string GetDomain()
        {
            var domain = string.Empty;
            using (var searcher = new ManagementObjectSearcher("SELECT Domain FROM Win32_ComputerSystem"))
            {
                using var coll = searcher.Get();
                foreach (var val in coll)
                {
                    var val2 = val["Domain"];
                    if (val2 == null) { val2 = string.Empty; }
                    domain += val2.ToString();
                }
            }
            Logger.LogInformation(this, "Returned domain info: " + domain);
            return domain;
        }

        /// <summary>
        /// Builds the input string from machine name, user domain, OS version, stored GUID,
        /// processor IDs and disk data, then returns its SHA-1 hex. Each hardware query is retried
        /// up to 11 times with short random sleeps. If a query fails every time, its part ends up
        /// empty instead of throwing, so the ID is still produced, just from less data. The channel
        /// is used only when the registry GUID is unusable.
        /// </summary>
        private string GetMachineId(string osVersion, IUpdaterContract channel)
        {
            string machineId = null;

            // Obtain processor IDs
            var retries = 10;
            var random = new Random();
            var randomSeed = 0;
            var minBackoff = 1;
            var maxBackoff = 100;
            var processorIds = "";

            for (int i = 0; i <= retries; i++)
            {
                try
                {
                    Logger.LogInformation(this, "Fetching processor information.");
                    // Reset at the start of each attempt so a partially read, failed attempt
                    // leaves no IDs behind for the next one.
                    processorIds = string.Empty;
                    using (var searcher = new ManagementObjectSearcher("SELECT ProcessorId FROM Win32_Processor"))
                    {
                        using var coll = searcher.Get();
                        Logger.LogInformation(this, "Returned processor info...");
                        foreach (var val in coll)
                        {
                            var processorId = val["ProcessorID"];
                            if (processorId == null) { processorId = string.Empty; }
                            processorIds += processorId.ToString();
                        }
                    }

                    Logger.LogInformation(this, "ProcessorIds: " + processorIds);
                    break;
                }
                catch (Exception e)
                {
                    Logger.LogWarning(this, "Failed to generate ProcessorIds. Retrying: " + (i + 1) + " Exception is: " + e);
                }

                randomSeed = random.Next(minBackoff, maxBackoff);
                Thread.Sleep(randomSeed);
            }

            // Obtain hdd id
            var hddIds = "";
            for (int i = 0; i <= retries; i++)
            {
                try
                {
                    Logger.LogInformation(this, "Fetching HDD information.");
                    hddIds = string.Empty;
                    // DriveType = 3 limits the query to local fixed disks, leaving out removable,
                    // network and optical drives.
                    var query = new ManagementObjectSearcher("SELECT VolumeSerialNumber, Size FROM Win32_LogicalDisk WHERE DriveType = 3");
                    using (ManagementObjectSearcher searcher = query)
                    {
                        using var coll = searcher.Get();
                        Logger.LogInformation(this, "Returned HDD info...");
                        foreach (var val in coll)
                        {
                            var hddId = val["VolumeSerialNumber"];
                            if (hddId == null) { hddId = string.Empty; }
                            var size = val["Size"];
                            if (size == null) { size = string.Empty; }
                            // Entries are joined without a separator. Example: disks with serial
                            // ABCD and size 100 then EF and size 200 give "ABCD 100EF 200".
                            hddIds += hddId.ToString() + " " + size.ToString();
                        }
                    }

                    Logger.LogInformation(this, "HddIds: " + hddIds);
                    break;
                }
                catch (Exception e)
                {
                    Logger.LogWarning(this, "Failed to generate HddIds. Retrying: " + (i + 1) + " Exception is: " + e);
                }

                randomSeed = random.Next(minBackoff, maxBackoff);
                Thread.Sleep(randomSeed);
            }

            // Get windows GUID

            var windowsIdAsString = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixWindowsIdKey, RegistryConstants.WindowsId);

            // Unused beyond TryParse; only the string form goes into the hash.
            Guid windowsId;
            // Replace bad id with good
            if (string.IsNullOrEmpty(windowsIdAsString) || !Guid.TryParse(windowsIdAsString, out windowsId))
            {
                // From here the string is reset to empty, so if the service cannot create a
                // readable GUID, the hash is built with an empty GUID part.
                Logger.LogWarning(this, "Failed to retrieve valid GUID from the registry.");

                windowsIdAsString = string.Empty;
                try
                {
                    // The service is expected to write the new GUID to the same registry value; it
                    // is read back and validated again instead of being trusted from the call.
                    if (channel.GenerateAndSaveGuid())
                    {
                        windowsIdAsString = RegistryReader.ReadFromRegistry(RegistryConstants.ElmerixWindowsIdKey, RegistryConstants.WindowsId);
                        if (string.IsNullOrEmpty(windowsIdAsString) || !Guid.TryParse(windowsIdAsString, out windowsId))
                        {
                            Logger.LogWarning(this, "Failed to read generated WindowsId. Using default value.");
                            windowsIdAsString = string.Empty;
                        }
                        else
                        {
                            Logger.LogInformation(this, "WindowsId generated and read: " + windowsIdAsString);
                        }
                    }
                    else
                    {
                        Logger.LogWarning(this, "Failed to generate and save WindowsId. Using default value.");
                    }
                }
                catch (Exception e)
                {
                    Logger.LogException(this, "Failed to generate and save GUID. Using default value.", e);
                }
            }
            else
            {
                Logger.LogInformation(this, "WindowsId read: " + windowsIdAsString);
            }

            // Generate hash
            var domainName = Environment.UserDomainName;
            // macAddress carries the Windows GUID string, not a network address.
            var machineName = Environment.MachineName;
            var macAddress = windowsIdAsString;

            // Example shape: "PC1@DOM-V-G-P-H" for machine PC1, domain DOM, OS version V, GUID G,
            // processor IDs P and disk data H; any change in these parts changes the ID.
            var buffer = machineName + "@" + domainName + "-" + osVersion + "-" + macAddress + "-" + processorIds + "-" + hddIds;

            // The hash keeps the ID a fixed 40-character string, however long the input grows.
            machineId = HashString(buffer);
            Logger.LogInformation(this, "MachineID (hashed) is " + machineId);
            return machineId;
        }

        /// <summary>
        /// Computes SHA-1 over the UTF-8 bytes and writes each of the 20 bytes as two uppercase hex
        /// digits, so byte 0x0A becomes "0A".
        /// </summary>
        private string HashString(string buffer)
        {
            var txtBuffer = string.Empty;
            using (var managed = new SHA1Managed())
            {
                managed.Initialize();
                var bytes = managed.ComputeHash(Encoding.UTF8.GetBytes(buffer));
                foreach (var num in bytes)
                {
                    txtBuffer += num.ToString("X2");
                }
            }
            return txtBuffer;
        }

        /// <summary>
        /// Returns the first IPv4 address in the order DNS lists this host's addresses; IPv6
        /// entries are skipped. Dns.GetHostEntry throws if resolution fails.
        /// </summary>
        private string GetLocalIPv4()
        {
            var ipHostInfo = Dns.GetHostEntry(Dns.GetHostName());
            foreach (var ipAddress in ipHostInfo.AddressList)
            {
                if (ipAddress.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ipAddress.ToString();
                }
            }
            // Reached when the host has only IPv6 addresses, or none.
            return string.Empty;
        }

        /*
         * http://msdn.microsoft.com/en-us/library/windows/desktop/aa372693.aspx
         */
        [StructLayout(LayoutKind.Sequential)]
        private struct BATTERY_REPORTING_SCALE
        {
            public ulong Granularity;
            public ulong Capacity;
        }

        // SYSTEM_POWER_CAPABILITIES
        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa372706.aspx
        // typedef struct _SYSTEM_POWER_CAPABILITIES
        [StructLayout(LayoutKind.Sequential)]
        private struct SYSTEM_POWER_CAPABILITIES
        {
            /// <summary>
            /// Each bool is marshalled as a single byte, and the fields are laid out in declaration
            /// order, so reordering or retyping any field shifts everything after it.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)]
            public bool PowerButtonPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool SleepButtonPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool LidPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemS1;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemS2;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemS3;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemS4;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemS5;

            [MarshalAs(UnmanagedType.I1)]
            public bool HiberFilePresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool FullWake;

            [MarshalAs(UnmanagedType.I1)]
            public bool VideoDimPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool ApmPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool UpsPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool ThermalControl;

            [MarshalAs(UnmanagedType.I1)]
            public bool ProcessorThrottle;

            public byte ProcessorMinThrottle;
            public byte ProcessorMaxThrottle;

            [MarshalAs(UnmanagedType.I1)]
            public bool FastSystemS4;

            [MarshalAs(UnmanagedType.I1)]
            public bool Hiberboot;

            [MarshalAs(UnmanagedType.I1)]
            public bool WakeAlarmPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool AoAc;

            [MarshalAs(UnmanagedType.I1)]
            public bool DiskSpinDown;

            public byte HiberFileType;

            [MarshalAs(UnmanagedType.I1)]
            public bool AoAcConnectivitySupported;

            /// <summary>
            /// Fixed-size inline arrays: SizeConst sets how many elements the marshaller copies, so
            /// these sizes are part of the layout.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            private readonly byte[] spare3;

            [MarshalAs(UnmanagedType.I1)]
            public bool SystemBatteriesPresent;

            [MarshalAs(UnmanagedType.I1)]
            public bool BatteriesAreShortTerm;

            /// <summary>
            /// Marshalled inline as exactly three BATTERY_REPORTING_SCALE entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public BATTERY_REPORTING_SCALE[] BatteryScale;

            public SYSTEM_POWER_STATE AcOnLineWake;
            public SYSTEM_POWER_STATE SoftLidWake;
            public SYSTEM_POWER_STATE RtcWake;
            public SYSTEM_POWER_STATE MinDeviceWakeState;
            public SYSTEM_POWER_STATE DefaultLowLatencyWake;
        }

        /// <summary>
        /// Explicit values are used because these members are read from native memory as integers.
        /// </summary>
        private enum SYSTEM_POWER_STATE
        {
            PowerSystemUnspecified = 0,
            PowerSystemWorking = 1,
            PowerSystemSleeping1 = 2,
            PowerSystemSleeping2 = 3,
            PowerSystemSleeping3 = 4,
            PowerSystemHibernate = 5,
            PowerSystemShutdown = 6,
            PowerSystemMaximum = 7
        }
    }
}
