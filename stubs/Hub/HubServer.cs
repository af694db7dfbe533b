// Stand-in for the hub: the portal's server and the central institutions API that JallaTia posts
// to. A small HTTP server on 127.0.0.1 that reads the form field "message" (Base64 of the AES
// message, the client's own AesCrypto and password) and answers from its own data:
//   {
//     "institutions": { "INSTITUTION-ID": "http://127.0.0.1:PORT/" },        institution-request
//     "versions": { "cloudpaging": { "installation-type": ..., ... }, ... },  version-request
//     "tokens": { "/URL/PATH": { "token": "HEX", "application-guid": "..." } },  jukebox-launch
//     "messages": { "MESSAGE-ID": "elmerixhub://..." },                       message-request
//     "files": { "/URL/PATH": "LOCAL FILE" },                                 GET of a download
//     "validation-result": "success"                                          validation data
//   }
// Validation data that arrives is kept (Received, and appended to the file given to Main).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Web;
using BrataNo.Core.Common.Crypto;
using Newtonsoft.Json.Linq;

namespace HubStandIn
{
    public class HubServer : IDisposable
    {
        private const string SeedPassword = "SEED_PASSWORD_PLACEHOLDER";

        private readonly HttpListener m_listener = new HttpListener();

        public HubServer(int port, JObject data)
        {
            Port = port;
            Data = data;
            m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>The hub's data; a test may change it while the hub runs.</summary>
        public JObject Data { get; set; }

        /// <summary>Validation data received, as the decrypted JSON.</summary>
        public List<JObject> Received { get; } = new List<JObject>();

        /// <summary>Where received validation data is appended, one JSON a line; none when null.</summary>
        public string ReceivedFile { get; set; }

        public void Start()
        {
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        public void Dispose()
        {
            m_listener.Close();
        }

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(result);
                m_listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                return;
            }

            try
            {
                if (context.Request.HttpMethod == "GET")
                {
                    ServeFile(context);
                    return;
                }
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                var message = HttpUtility.ParseQueryString(body)["message"];
                var request = JObject.Parse(Encoding.UTF8.GetString(
                    AesCrypto.AesDecrypt(Convert.FromBase64String(message), Encoding.UTF8.GetBytes(SeedPassword))));
                Answer(context, Route(context.Request.Url.AbsolutePath, request));
            }
            catch (Exception e)
            {
                context.Response.StatusCode = 400;
                Answer(context, new JObject { { "error", e.Message } });
            }
        }

        private JObject Route(string path, JObject request)
        {
            if (request["institution-request"] != null)
            {
                var url = (string)Data.SelectToken("institutions")?[(string)request.SelectToken("institution-request.request-data.institution-id")];
                return new JObject { { "institution-response", url == null
                    ? Failure("404", "Unknown institution")
                    : Success(Encrypt(new JObject { { "jallatia-url", url } })) } };
            }
            if (request["version-request"] != null)
            {
                return new JObject { { "version-response", Success(Encrypt((JObject)Data["versions"] ?? new JObject())) } };
            }
            if (request["message-request"] != null)
            {
                var text = (string)Data.SelectToken("messages")?[(string)request.SelectToken("message-request.request-data.message-id")];
                return new JObject { { "message-response", text == null
                    ? Failure("404", "Unknown message")
                    : Success(new JObject { { "client-message", text } }) } };
            }
            if ((string)request.SelectToken("client-action-response.action") == "jukebox-launch")
            {
                var token = Data.SelectToken("tokens")?[path];
                return new JObject { { "jukebox-launch-response", token == null
                    ? Failure("403", "No token for " + path)
                    : Success(new JObject { { "token-contents", token["token"] }, { "cp-application-guid", token["application-guid"] } }) } };
            }

            lock (Received)
            {
                Received.Add(request);
                if (ReceivedFile != null)
                {
                    File.AppendAllText(ReceivedFile, request.ToString(Newtonsoft.Json.Formatting.None) + Environment.NewLine);
                }
            }
            var result = (string)Data["validation-result"] ?? "success";
            return new JObject { { "validation-response", result == "success" ? Success(new JObject())
                : Failure("422", "Validation refused") } };
        }

        private void ServeFile(HttpListenerContext context)
        {
            var file = (string)Data.SelectToken("files")?[context.Request.Url.AbsolutePath];
            if (file == null || !File.Exists(file))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            var bytes = File.ReadAllBytes(file);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Encrypt(JObject data)
        {
            var bytes = Encoding.UTF8.GetBytes(data.ToString(Newtonsoft.Json.Formatting.None));
            return Convert.ToBase64String(AesCrypto.AesEncrypt(bytes, Encoding.UTF8.GetBytes(SeedPassword)));
        }

        private static JObject Success(JToken data)
        {
            return new JObject { { "result", "success" }, { "response-data", data } };
        }

        private static JObject Failure(string code, string message)
        {
            return new JObject { { "result", "failure" }, { "response-data", new JObject { { "code", code }, { "message", message } } } };
        }

        private static void Answer(HttpListenerContext context, JObject answer)
        {
            var bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>Hub.exe PORT DATA.json: serves until stopped; validation data goes to DATA.json.received.</summary>
        public static void Main(string[] args)
        {
            using (var hub = new HubServer(int.Parse(args[0]), JObject.Parse(File.ReadAllText(args[1]))))
            {
                hub.ReceivedFile = args[1] + ".received";
                hub.Start();
                Console.WriteLine("Hub stand-in listening on " + hub.Url);
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
        }
    }
}
