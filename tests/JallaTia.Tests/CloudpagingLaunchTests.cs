using System.IO;
using System.Linq;
using BrataNo.Core.Configuration.Folders;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using StreamingCoreStandIn;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>A jukebox launch through the Cloudpaging Player's StreamingCore.</summary>
    public class CloudpagingLaunchTests
    {
        private const string PlayerProduct = "C7BF6F322E1CB194191A40145D91B17C";

        private static ClientHarness Client(bool playerInstalled)
        {
            var package = Path.Combine(TestMachine.NewFolder(), "player.msi");
            File.WriteAllText(package, "msi");
            var client = new ClientHarness(new JObject(), attach: false);
            client.ServeInstitution(
                new JObject { { "cloudpaging", client.VersionBlock("on-demand", "9.0.0", "9.1.0", "downloads/player.msi") } },
                new JObject { { "/downloads/player.msi", package } },
                new JObject {
                    { "/launch/main", new JObject { { "token", "4D41494E" }, { "application-guid", "app-main" } } },
                    { "/launch/runtime", new JObject { { "token", "444550" }, { "application-guid", "app-runtime" } } } });
            Registry.ClassesRoot.DeleteSubKeyTree(@"Installer\Products\" + PlayerProduct, false);
            if (playerInstalled)
            {
                using (var product = Registry.ClassesRoot.CreateSubKey(@"Installer\Products\" + PlayerProduct))
                {
                    product.SetValue("Version", 151060480, RegistryValueKind.DWord);
                }
                using (var properties = TestMachine.ResetKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + PlayerProduct + @"\InstallProperties"))
                {
                    properties.SetValue("DisplayVersion", "9.1.0");
                }
            }
            StreamingPlayer.Reset();
            client.Start();
            return client;
        }

        private static JObject Jukebox(string hub)
        {
            return ClientHarness.Request("application-launch", "jukebox", new JObject {
                { "base-url", hub }, { "launch-url", hub + "launch/main" },
                { "launch-data", new JObject { { "application_id", "main-license" }, { "delivery_method_id", "7" } } },
                { "dependencies", new JArray { new JObject {
                    { "application-type", "jukebox" }, { "launch-url", hub + "launch/runtime" },
                    { "launch-data", new JObject { { "application_id", "runtime-license" }, { "delivery_method_id", "7" } } } } } } });
        }

        private static void AssertLaunched(ClientHarness client)
        {
            var processed = false;
            client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;

            client.Post(Jukebox(client.Hub.Url));

            Assert.True(ClientMachine.PumpUntil(() => processed, 60));
            Assert.Equal("MAIN", File.ReadAllText(Path.Combine(ApplicationFolders.ApplicationTempFolder, "main-license_7.tok")));
            Assert.Equal("DEP", File.ReadAllText(Path.Combine(ApplicationFolders.ApplicationTempFolder, "runtime-license_7.tok")));
            Assert.Equal(new[] { "main-license_7", "runtime-license_7" },
                StreamingPlayer.Applications.Values.Where(a => (a.Item3 & StreamingPlayer.Running) != 0).Select(a => a.Item2).OrderBy(n => n).ToArray());
        }

        [Fact]
        public void LaunchesTheDependencyAndTheApplicationWithThePlayerInstalled()
        {
            using (var client = Client(playerInstalled: true))
            {
                AssertLaunched(client);
            }
        }

        [Fact]
        public void InstallsAMissingPlayerThroughTheUpdaterServiceFirst()
        {
            using (var client = Client(playerInstalled: false))
            {
                AssertLaunched(client);
                Assert.Equal(1, TestMachine.Read(@"SOFTWARE\Endeavors Technologies\StreamingCore\Settings", "DisableLocalPaging"));
            }
        }

        [Fact]
        public void UpdatesAnOutdatedPlayerThroughTheUpdaterServiceThenLaunches()
        {
            using (var client = Client(playerInstalled: true))
            {
                AssertLaunched(client);
                TestMachine.ResetKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\Products\" + PlayerProduct + @"\InstallProperties")
                    .SetValue("DisplayVersion", "8.0.0");
                TestMachine.ResetKey(@"SOFTWARE\Classes\Installer\Products\" + PlayerProduct + @"\SourceList").SetValue("PackageName", "player.msi");
                StreamingPlayer.Reset();

                AssertLaunched(client);
            }
        }

        [Fact]
        public void AHubThatRefusesTheTokenEndsInTheLaunchError()
        {
            using (var client = Client(playerInstalled: true))
            {
                ((JObject)client.Hub.Data["tokens"]).Remove("/launch/main");

                client.Post(Jukebox(client.Hub.Url));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.IsCloseButtonVisible, 60));
                Assert.Equal(client.Context.Session.Language.LaunchError, client.Controller.ValidationStatusText);
            }
        }
    }
}
