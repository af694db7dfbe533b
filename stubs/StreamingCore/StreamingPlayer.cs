// Stand-in for the Cloudpaging Player's StreamingCore COM objects, which Mono cannot activate: classes
// whose [ProgId] fits the ProgIds JukeboxComService passes to CreateObject, implementing JallaTia's
// StreamingCore interfaces. Those are local interop types ([TypeIdentifier]) that Roslyn does not let
// another assembly implement, so this project is compiled with Mono's mcs. They keep the player's
// state in this process (StreamingPlayer): the client moves from not initialised to ApplicationsInitialized through InitClient and
// InitApplications; AddApplication registers a token file that exists; StartApplication runs a
// registered application. Failures carry StreamingCore's error codes as COMException HRESULTs.
// Under Mono, CreateObject finds a [ProgId] class in the assemblies beside the calling one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using StreamingCore;

namespace StreamingCoreStandIn
{
    /// <summary>The player's state, shared by its COM objects.</summary>
    public static class StreamingPlayer
    {
        public const int ClientNotInitialized = 0;
        public const int ClientInitialized = 2;
        public const int ApplicationsInitialized = 4;

        public const uint Registered = 0x01;
        public const uint Running = 0x40;

        private const int TokNotFound = 0x00002600;
        private const int AppsNotInitialized = 0x00004020;

        public static int Status { get; internal set; }

        /// <summary>Applications by id: token path, name and StreamingApplicationState.</summary>
        public static Dictionary<string, Tuple<string, string, uint>> Applications { get; } = new Dictionary<string, Tuple<string, string, uint>>();

        /// <summary>Back to a player that was just installed.</summary>
        public static void Reset()
        {
            lock (Applications)
            {
                Status = ClientNotInitialized;
                Applications.Clear();
            }
        }

        internal static string Add(string tokenPath, out string name)
        {
            if (Status != ApplicationsInitialized)
            {
                throw new COMException("Applications are not initialised.", AppsNotInitialized);
            }
            if (!File.Exists(tokenPath))
            {
                throw new COMException("Token not found: " + tokenPath, TokNotFound);
            }
            lock (Applications)
            {
                var id = Guid.NewGuid().ToString("B");
                name = Path.GetFileNameWithoutExtension(tokenPath);
                Applications[id] = Tuple.Create(tokenPath, name, Registered);
                return id;
            }
        }

        internal static void Start(string id)
        {
            lock (Applications)
            {
                if (!Applications.ContainsKey(id))
                {
                    throw new COMException("No application " + id, TokNotFound);
                }
                var application = Applications[id];
                Applications[id] = Tuple.Create(application.Item1, application.Item2, application.Item3 | Running);
            }
        }

        internal static uint State(string id)
        {
            lock (Applications)
            {
                return Applications.ContainsKey(id) ? Applications[id].Item3 : 0u;
            }
        }
    }

    [ProgId("StreamingCore.StreamingClient")]
    public class StreamingClient : IStreamingClient
    {
        public void Initialize(int processId)
        {
        }

        public void Uninitialize()
        {
        }

        public int GetStatus()
        {
            return StreamingPlayer.Status;
        }

        public void InitClient()
        {
            StreamingPlayer.Status = StreamingPlayer.ClientInitialized;
        }

        public void UninitClient()
        {
            StreamingPlayer.Status = StreamingPlayer.ClientNotInitialized;
        }

        public void InitApplications()
        {
            if (StreamingPlayer.Status == StreamingPlayer.ClientInitialized)
            {
                StreamingPlayer.Status = StreamingPlayer.ApplicationsInitialized;
            }
        }

        public void UninitApplications()
        {
            StreamingPlayer.Status = StreamingPlayer.ClientInitialized;
        }
    }

    [ProgId("StreamingCore.StreamingApplication")]
    public class StreamingApplication : IStreamingApplication
    {
        public void Initialize(int processId)
        {
        }

        public void Uninitialize()
        {
        }

        public void IsInitialized()
        {
        }

        public object GetApplicationInfo(string applicationId, int mask)
        {
            return new object[] { StreamingPlayer.State(applicationId) };
        }

        public string GetApplicationIdFromLicenseId(string licenseId)
        {
            return null;
        }

        public string AddApplication(string applicationPath, bool isUrl, out string pApplicationName)
        {
            return StreamingPlayer.Add(applicationPath, out pApplicationName);
        }

        public void StartApplication(string applicationId)
        {
            StreamingPlayer.Start(applicationId);
        }

        public string RegisterApplication(string applicationPath, bool isUrl, out string pApplicationName)
        {
            return StreamingPlayer.Add(applicationPath, out pApplicationName);
        }
    }
}
