using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>Local launches of an executable, an App Paths entry and an installer key's location.</summary>
    public class LocalLaunchTests
    {
        private const string AppPaths = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";

        /// <summary>A script that records its working directory and arguments.</summary>
        private static string Tool(string folder, out string recorded)
        {
            recorded = Path.Combine(TestMachine.NewFolder(), "launched");
            return TestMachine.Script(folder, "tool.exe", "printf '%s|' \"$PWD\" \"$@\" > \"" + recorded + "\"");
        }

        private static void AssertLaunched(ClientHarness client, string type, JObject data, string recorded, string expected)
        {
            var processed = false;
            client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;

            client.Post(ClientHarness.Request("application-launch", type, data));

            Assert.True(ClientMachine.PumpUntil(() => processed && File.Exists(recorded) && File.ReadAllText(recorded).Length > 0));
            Assert.Equal(expected, File.ReadAllText(recorded));
        }

        [Fact]
        public void LocalStartsTheExecutableWithItsParametersAndWorkingDirectory()
        {
            using (var client = new ClientHarness(null))
            {
                var folder = TestMachine.NewFolder();
                var work = TestMachine.NewFolder();
                var tool = Tool(folder, out var recorded);

                AssertLaunched(client, "local", new JObject { { "launch-exe", tool }, { "launch-parameters", "--open report" },
                    { "working-directory", work } }, recorded, work + "|--open|report|");
            }
        }

        [Fact]
        public void LocalAppPathFindsTheExecutableThroughAppPaths()
        {
            using (var client = new ClientHarness(null))
            {
                var folder = TestMachine.NewFolder();
                var tool = Tool(folder, out var recorded);
                using (var entry = TestMachine.ResetKey(AppPaths + "tool.exe"))
                {
                    entry.SetValue(null, "\"" + tool + "\"");
                    entry.SetValue("Path", folder);
                }

                AssertLaunched(client, "local-app-path", new JObject { { "launch-exe", "tool.exe" }, { "launch-parameters", "-x" } },
                    recorded, folder + "|-x|");
            }
        }

        [Fact]
        public void LocalInstallerKeyFindsTheExecutableInTheInstallLocation()
        {
            using (var client = new ClientHarness(null))
            {
                var folder = TestMachine.NewFolder();
                var tool = Tool(folder, out var recorded);
                using (var product = TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-TOOL}"))
                {
                    product.SetValue("InstallLocation", folder);
                }

                AssertLaunched(client, "local-installer-key", new JObject { { "launch-exe", "/tool.exe" }, { "installer-key", "{TEST-TOOL}" } },
                    recorded, folder + "|");
                TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-TOOL}", false);
            }
        }

        [Fact]
        public void AnAppPathsEntryWithoutItsFileEndsInTheLaunchError()
        {
            using (var client = new ClientHarness(null))
            {
                using (var entry = TestMachine.ResetKey(AppPaths + "gone.exe"))
                {
                    entry.SetValue(null, Path.Combine(TestMachine.NewFolder(), "gone.exe"));
                }

                client.Post(ClientHarness.Request("application-launch", "local-app-path", new JObject { { "launch-exe", "gone.exe" } }));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.ValidationStatusText == client.Context.Session.Language.LaunchError));
            }
        }
    }
}
