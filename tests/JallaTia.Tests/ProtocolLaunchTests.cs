using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>VMware (protocol) and Parallels RDP launches, installing their clients when missing.</summary>
    public class ProtocolLaunchTests
    {
        private const string UserData = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\UserData\S-1-5-18\";

        /// <summary>The client with the hub serving the VMware and Parallels version blocks and their installers.</summary>
        private static ClientHarness Client(string vmwareInstaller, string parallelsPackage)
        {
            var client = new ClientHarness(new JObject(), attach: false);
            client.ServeInstitution(
                new JObject {
                    { "vmware-view-win", client.VersionBlock("on-demand", "8.0.0", "8.6.0", "downloads/vmware-client-installer.exe") },
                    { "parallels-rdp-win", client.VersionBlock("on-demand", "8.0.0", "8.6.0", "downloads/parallels-client.msi") } },
                new JObject { { "/downloads/vmware-client-installer.exe", vmwareInstaller }, { "/downloads/parallels-client.msi", parallelsPackage } });
            TestMachine.ResetKey(@"SOFTWARE\Classes\Installer\UpgradeCodes", false);
            TestMachine.ResetKey(UserData + "Components", false);
            return client;
        }

        /// <summary>Registers a client version as the Windows Installer leaves it.</summary>
        private static void RegisterVersion(string upgradeCode, string productCode, string version)
        {
            using (var codes = TestMachine.ResetKey(@"SOFTWARE\Classes\Installer\UpgradeCodes\" + upgradeCode))
            {
                codes.SetValue(productCode, "");
            }
            using (var properties = TestMachine.ResetKey(UserData + @"Products\" + productCode + @"\InstallProperties"))
            {
                properties.SetValue("DisplayVersion", version);
            }
        }

        private static bool Processed(ClientHarness client, JObject request)
        {
            var processed = false;
            client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;
            client.Post(request);
            return ClientMachine.PumpUntil(() => processed, 60);
        }

        private static JObject Protocol(string message)
        {
            return ClientHarness.Request("application-launch", "protocol", new JObject { { "message", message } });
        }

        [Fact]
        public void OpensTheMessageWithTheVmwareClientInstalled()
        {
            var folder = TestMachine.NewFolder();
            var opened = Path.Combine(folder, "opened");
            var handler = TestMachine.Script(folder, "vmware-view.exe", "touch \"" + opened + "\"");
            using (var client = Client(Path.Combine(folder, "none"), Path.Combine(folder, "none")))
            {
                RegisterVersion("7F8ABCB50CF2E7145947C2A22CA67BEC", "1A2B3C4D5E6F70819293A4B5C6D7E8F9", "8.5.0");
                client.Start();

                Assert.True(Processed(client, Protocol(handler)));
                Assert.True(ClientMachine.PumpUntil(() => File.Exists(opened)));
            }
        }

        [Fact]
        public void InstallsAMissingVmwareClientThroughTheUpdaterServiceFirst()
        {
            var folder = TestMachine.NewFolder();
            var opened = Path.Combine(folder, "opened");
            var handler = TestMachine.Script(folder, "vmware-view.exe", "touch \"" + opened + "\"");
            var installer = TestMachine.ManagedProgram(Path.Combine(folder, "installer.exe"), 0);
            using (var client = Client(installer, Path.Combine(folder, "none")))
            {
                client.Start();

                Assert.True(Processed(client, Protocol(handler)));
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "vmware-client-installer.exe")));
                Assert.Equal("/silent|/norestart|/s|/v /qn REBOOT=ReallySuppress", File.ReadAllText(installer + ".args"));
                Assert.True(ClientMachine.PumpUntil(() => File.Exists(opened)));
            }
        }

        [Fact]
        public void AFailingInstallerEndsInTheLaunchError()
        {
            var folder = TestMachine.NewFolder();
            var installer = TestMachine.ManagedProgram(Path.Combine(folder, "installer.exe"), 1);
            using (var client = Client(installer, Path.Combine(folder, "none")))
            {
                client.Start();

                client.Post(Protocol("/bin/true"));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.ValidationStatusText == client.Context.Session.Language.LaunchError, 60));
            }
        }

        /// <summary>The Parallels client's executable, where the Windows Installer's component registration points.</summary>
        private static string ParallelsClient(string folder, out string recorded)
        {
            recorded = Path.Combine(folder, "tsclient");
            var client = TestMachine.Script(folder, "TSClient.exe", "printf '%s|' \"$@\" > \"" + recorded + "\"; sleep 2");
            using (var component = TestMachine.ResetKey(UserData + @"Components\F30ED09C501570841998B621D23FD219"))
            {
                component.SetValue("9F8E7D6C5B4A39281706F5E4D3C2B1A0", client);
            }
            return client;
        }

        private static JObject Parallels(string parameters)
        {
            return ClientHarness.Request("application-launch", "parallels-rdp-win", new JObject { { "tsclient-params", parameters } });
        }

        [Fact]
        public void StartsTheInstalledParallelsClientWithTheTsclientParameters()
        {
            var folder = TestMachine.NewFolder();
            using (var client = Client(Path.Combine(folder, "none"), Path.Combine(folder, "none")))
            {
                RegisterVersion("51E695CB4D4931544A572C816674295D", "9F8E7D6C5B4A39281706F5E4D3C2B1A0", "18.1.0");
                ParallelsClient(folder, out var recorded);
                client.Start();

                Assert.True(Processed(client, Parallels("s!='farm.test' a!='Desktop'")));
                Assert.True(ClientMachine.PumpUntil(() => File.Exists(recorded)));
                Assert.Equal("s!=farm.test|a!=Desktop|", File.ReadAllText(recorded));
            }
        }

        [Fact]
        public void InstallsAMissingParallelsClientThroughTheUpdaterServiceFirst()
        {
            var folder = TestMachine.NewFolder();
            var package = Path.Combine(folder, "parallels.msi");
            File.WriteAllText(package, "msi");
            using (var client = Client(Path.Combine(folder, "none"), package))
            {
                ParallelsClient(folder, out var recorded);
                client.Start();

                Assert.True(Processed(client, Parallels("s!='farm.test'")));
                Assert.True(File.Exists(Path.Combine(Path.GetTempPath(), "parallels-client.msi")));
                Assert.True(ClientMachine.PumpUntil(() => File.Exists(recorded)));
            }
        }

        [Fact]
        public void EmptyTsclientParametersEndInTheLaunchError()
        {
            var folder = TestMachine.NewFolder();
            using (var client = Client(Path.Combine(folder, "none"), Path.Combine(folder, "none")))
            {
                RegisterVersion("51E695CB4D4931544A572C816674295D", "9F8E7D6C5B4A39281706F5E4D3C2B1A0", "18.1.0");
                ParallelsClient(folder, out var recorded);
                client.Start();

                client.Post(Parallels(""));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.ValidationStatusText == client.Context.Session.Language.LaunchError, 60));
                Assert.False(File.Exists(recorded));
            }
        }
    }
}
