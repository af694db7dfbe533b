using System;
using System.IO;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>An SCCM launch through the SCCM client's CCM_Application.</summary>
    public class SccmLaunchTests
    {
        private static ClientHarness Client(string installState, out string marker, out JObject request)
        {
            var client = new ClientHarness(null, attach: false);
            var folder = TestMachine.NewFolder();
            marker = Path.Combine(folder, "launched");
            var executable = TestMachine.Script(folder, "editor.exe", "touch \"" + marker + "\"");
            if (installState != null)
            {
                File.WriteAllText(Environment.GetEnvironmentVariable("SCCM_CLIENT_FILE"),
                    "<SccmClient ClientVersion=\"5.00.9078.1000\"><CCM_Application Id=\"ScopeId_1/Application_1\" Revision=\"2\" " +
                    "FullName=\"Editor\" InstallState=\"" + installState + "\" EvaluationState=\"1\" /></SccmClient>");
            }
            client.Start();
            request = ClientHarness.Request("application-launch", "sccm", new JObject {
                { "application-id", "ScopeId_1/Application_1" }, { "revision-id", "2" },
                { "reboot-if-needed", false }, { "launch-executable", executable } });
            return client;
        }

        [Fact]
        public void StartsAnInstalledApplication()
        {
            using (var client = Client("Installed", out var marker, out var request))
            {
                var processed = false;
                client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;

                client.Post(request);

                Assert.True(ClientMachine.PumpUntil(() => processed && File.Exists(marker), 60));
            }
        }

        [Fact]
        public void InstallsAnApplicationThroughTheSccmClientThenStartsIt()
        {
            using (var client = Client("NotInstalled", out var marker, out var request))
            {
                var processed = false;
                client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;

                client.Post(request);

                Assert.True(ClientMachine.PumpUntil(() => processed && File.Exists(marker), 120));
                var state = XDocument.Load(Environment.GetEnvironmentVariable("SCCM_CLIENT_FILE"));
                Assert.Equal("Installed", (string)state.Root.Element("CCM_Application").Attribute("InstallState"));
            }
        }

        [Fact]
        public void WithoutAnSccmClientTheLaunchFails()
        {
            using (var client = Client(null, out var marker, out var request))
            {
                client.Post(request);

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.IsCloseButtonVisible, 60));
                Assert.Equal(client.Context.Session.Language.LaunchError, client.Controller.ValidationStatusText);
                Assert.False(File.Exists(marker));
            }
        }
    }
}
