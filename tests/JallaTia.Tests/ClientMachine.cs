using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Linq;
using BrataNo;
using BrataNo.Core.Configuration.Folders;
using BrataNo.Core.Context;
using BrataNo.UserInterface.Controllers.Validation;
using BrataNo.UserInterface.Mediators;
using HubStandIn;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace JallaTia.Tests
{
    /// <summary>What the client's tests need of this machine: a fresh configuration folder and its registry.</summary>
    public static class ClientMachine
    {
        public const string MessageFormat = "1";

        /// <summary>Removes the client's configuration so that the start writes its defaults.</summary>
        public static void Prepare()
        {
            using (var elmerix = TestMachine.ResetKey(TestMachine.ElmerixKey))
            {
                elmerix.SetValue("MessageFormat", MessageFormat);
            }
            TestMachine.ResetKey(@"SOFTWARE\Citrix", false);
            Environment.SetEnvironmentVariable("SCCM_CLIENT_FILE", Path.Combine(TestMachine.NewFolder(), "client.xml"));
            if (Directory.Exists(ApplicationFolders.ConfigurationFolderPath))
            {
                Directory.Delete(ApplicationFolders.ConfigurationFolderPath, true);
            }
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>Pumps the calling thread's Dispatcher until the condition holds or the time runs out.</summary>
        public static bool PumpUntil(Func<bool> condition, int seconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition() && DateTime.UtcNow < deadline)
            {
                var frame = new DispatcherFrame();
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() => frame.Continue = false));
                Dispatcher.PushFrame(frame);
                Thread.Sleep(20);
            }
            return condition();
        }
    }

    /// <summary>
    /// The client as its start builds it, with the updater service and the hub stand-in running, and
    /// the validation controller as ValidationContainer loads it (constructor, Refresh, AttachHandlers).
    /// </summary>
    public class ClientHarness : IDisposable
    {
        private readonly TestService m_service;

        public ClientHarness(JObject hubData, string[] args = null, bool attach = true)
        {
            ClientMachine.Prepare();
            RequestPort = ClientMachine.FreePort();
            Hub = new HubServer(ClientMachine.FreePort(), hubData ?? new JObject());
            Hub.Start();
            m_service = new TestService();
            m_service.Start();

            Program.CreateContext(new string[0]);
            var config = XDocument.Load(ApplicationFolders.ConfigurationFilePath);
            var application = config.Root.Element("ApplicationConfiguration");
            application.Element("GeneralConfiguration").Element("VersioningLocation").Value = Hub.Url;
            application.Element("RequestSocketConfiguration").Element("Port").Value = RequestPort.ToString();
            config.Save(ApplicationFolders.ConfigurationFilePath);

            Args = args ?? new string[0];
            Mediator = new Mediator();
            if (attach)
            {
                Start();
            }
        }

        public string[] Args { get; private set; }

        public int RequestPort { get; private set; }

        public HubServer Hub { get; private set; }

        public ApplicationContext Context { get; private set; }

        public Mediator Mediator { get; private set; }

        public ValidationViewController Controller { get; private set; }

        /// <summary>
        /// Serves the institution inst-1 from the hub with the given version blocks, downloads (URL path
        /// to local file) and tokens, and stores its id and base URL as a validation leaves them.
        /// </summary>
        public void ServeInstitution(JObject versions, JObject files, JObject tokens = null)
        {
            Hub.Data = new JObject { { "institutions", new JObject { { "inst-1", Hub.Url } } }, { "versions", versions },
                { "files", files }, { "tokens", tokens ?? new JObject() } };
            using (var elmerix = Registry.LocalMachine.CreateSubKey(TestMachine.ElmerixKey))
            {
                elmerix.SetValue("InstitutionId", "inst-1");
                elmerix.SetValue("BaseUrl", Hub.Url);
            }
        }

        /// <summary>A version block whose installer is downloaded from the hub at the given path.</summary>
        public JObject VersionBlock(string installationType, string minimumVersion, string latestVersion, string download)
        {
            return new JObject { { "installation-type", installationType }, { "latest-version", latestVersion },
                { "minimum-version", minimumVersion },
                { "download-urls", new JObject { { "x64", Hub.Url + download }, { "x86", Hub.Url + download } } } };
        }

        /// <summary>Builds the context and loads the validation controller.</summary>
        public void Start()
        {
            // As on the client's own thread, nothing of the test runner's context is captured by
            // the handlers' awaits: their work reaches this thread only through its Dispatcher.
            SynchronizationContext.SetSynchronizationContext(null);
            // The controller binds to the Dispatcher of the thread that makes it, which the client's
            // thread always has; Mono's WindowsBase binds none unless the thread has one already.
            Dispatcher.CurrentDispatcher.VerifyAccess();
            Context = Program.CreateContext(Args);
            Controller = new ValidationViewController(Context, Mediator);
            Controller.Refresh();
            Controller.AttachHandlers();
        }

        /// <summary>Posts a portal request to the request monitor, as the portal's page does.</summary>
        public HttpStatusCode Post(JObject request)
        {
            using (var client = new HttpClient())
            {
                var content = new StringContent(request.ToString(), Encoding.UTF8, "application/json");
                return client.PostAsync("http://127.0.0.1:" + RequestPort + "/", content).Result.StatusCode;
            }
        }

        /// <summary>A portal request in the client-action-request envelope.</summary>
        public static JObject Request(string action, string applicationType, JObject data, string messageFormat = ClientMachine.MessageFormat)
        {
            return new JObject { { "client-action-request", new JObject {
                { "institution-id", "inst-1" }, { "message-format", messageFormat }, { "action", action },
                { "application-type", applicationType }, { "request-data", data } } } };
        }

        public void Dispose()
        {
            if (Controller != null)
            {
                Controller.DetachHandlers();
                Controller.Dispose();
            }
            Hub.Dispose();
            m_service.Stop();
            m_service.Dispose();
        }
    }
}
