using System;
using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>Citrix launches through SelfService, after a validation that found the receiver.</summary>
    public class CitrixLaunchTests
    {
        /// <summary>
        /// Sets up the Citrix receiver (registry and one site) with a SelfService script that writes its
        /// cache on -init -poll -exit and appends any other command line to a file, one line a start; then validates.
        /// </summary>
        private static ClientHarness ValidatedClient(out string recorded)
        {
            var client = new ClientHarness(null, attach: false);
            var folder = TestMachine.NewFolder();
            recorded = Path.Combine(folder, "command-line");
            var cache = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Citrix", "SelfService");
            var selfService = TestMachine.Script(folder, "SelfService.exe",
                "if [ \"$*\" = \"-init -poll -exit\" ]; then mkdir -p \"" + cache + "\"; cat > \"" + cache + "/site-1_Cache.xml\" <<'XML'\n" +
                "<resources><resource><FriendlyName>Notepad</FriendlyName>" +
                "<LaunchCommandLine>-launch -reg \"Software\\Store\\notepad\" -startmenuShortcut</LaunchCommandLine></resource></resources>\nXML\n" +
                "else { printf '%s|' \"$@\"; echo; } >> \"" + recorded + "\"; fi");
            using (var dazzle = TestMachine.ResetKey(@"SOFTWARE\Citrix\Dazzle"))
            {
                dazzle.SetValue("Version", "19.12.0");
                dazzle.SetValue("InstallDir", folder);
                dazzle.SetValue("Launcher", selfService);
            }
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Citrix", false);
            using (var site = Registry.CurrentUser.CreateSubKey(@"Software\Citrix\Dazzle\Sites\site-1"))
            {
                site.SetValue("sessionUrl", "https://storefront.test/Citrix/Store/session");
                site.SetValue("resourcesUrl", "https://storefront.test/Citrix/Store/resources");
                site.SetValue("tokenServiceUrl", "https://storefront.test/Citrix/Store/token");
                site.SetValue("tokenValidationUrl", "https://storefront.test/Citrix/Store/validate");
                site.SetValue("LastRefreshTime", DateTime.Now.ToString());
            }
            client.Start();
            var processed = false;
            client.Mediator.ValidationRequestProcessed += (s, e) => processed = true;
            client.Post(ClientHarness.Request("validate", "", new JObject {
                { "session-id", "s-1" }, { "return-url", client.Hub.Url + "api/user-session/submit-validation" }, { "base-url", client.Hub.Url } }));
            Assert.True(ClientMachine.PumpUntil(() => processed, 90));
            Assert.Equal(new JArray("Notepad"), client.Hub.Received[0].SelectToken("client-action-response.response-data.additional-info.citrix-info.available-resources.['storefront.test']"));
            return client;
        }

        private static JObject Citrix(string method)
        {
            return ClientHarness.Request("application-launch", "citrix-resource", new JObject {
                { "server_host", "storefront.test" }, { "resource_name", "Notepad" }, { "cmd_line_params", "" }, { "launch_method", method } });
        }

        [Fact]
        public void LaunchAndQuickLaunchStartSelfServiceOnceWithTheirCommandLines()
        {
            using (var client = ValidatedClient(out var recorded))
            {
                var processed = 0;
                client.Mediator.LaunchRequestProcessed += (s, e) => processed++;

                client.Post(Citrix("launch"));
                Assert.True(ClientMachine.PumpUntil(() => processed == 1));
                client.Post(Citrix("qlaunch"));
                Assert.True(ClientMachine.PumpUntil(() => processed == 2));
                ClientMachine.PumpUntil(() => processed > 2, 3);

                Assert.Equal(2, processed);
                Assert.Equal(new[] { "-launch|-reg|Software\\Store\\notepad|-startmenuShortcut|", "-qlaunch|Notepad||" },
                    File.ReadAllLines(recorded));
            }
        }

        [Fact]
        public void AnUnknownLaunchMethodEndsInTheLaunchError()
        {
            using (var client = ValidatedClient(out var recorded))
            {
                client.Post(Citrix("teleport"));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.ValidationStatusText == client.Context.Session.Language.LaunchError));
                Assert.False(File.Exists(recorded));
            }
        }
    }
}
