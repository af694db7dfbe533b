using System;
using System.IO;
using System.Net;
using System.Text;
using BrataNo;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.CommonTypes.DataRequest;
using BrataNo.UserInterface.Controllers.Launcher;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Utilities.Http;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>The start-up update check, retrieved and manual requests, the update and window commands.</summary>
    public class StartAndCommandTests
    {
        private const string StreamingCoreSettings = @"SOFTWARE\Endeavors Technologies\StreamingCore\Settings";

        /// <summary>The client with the hub serving a Cloudpaging block and the player's package, and no player installed.</summary>
        private static ClientHarness UpdateCheckClient(string installationType, out LauncherViewController launcher)
        {
            var package = Path.Combine(TestMachine.NewFolder(), "player.msi");
            File.WriteAllText(package, "msi");
            var client = new ClientHarness(new JObject(), attach: false);
            client.ServeInstitution(
                new JObject { { "cloudpaging", client.VersionBlock(installationType, "9.0.0", "9.1.0", "downloads/player.msi") } },
                new JObject { { "/downloads/player.msi", package } });
            Registry.ClassesRoot.DeleteSubKeyTree(@"Installer\Products\C7BF6F322E1CB194191A40145D91B17C", false);
            TestMachine.ResetKey(@"SOFTWARE\Endeavors Technologies", false);
            client.Start();
            launcher = new LauncherViewController(client.Context, client.Mediator);
            launcher.Refresh();
            launcher.AttachHandlers();
            return client;
        }

        private static bool CheckForUpdates(ClientHarness client)
        {
            var installed = false;
            client.Mediator.LauncherInstalled += (s, e) => installed = true;
            client.Mediator.AlertCheckForUpdates();
            return ClientMachine.PumpUntil(() => installed, 60);
        }

        [Fact]
        public void AnOnDemandPlayerLetsTheStartGoOnWithTheVersioningInTheSession()
        {
            using (var client = UpdateCheckClient("on-demand", out var launcher))
            {
                Assert.True(CheckForUpdates(client));
                Assert.Equal("9.1.0", client.Context.Session.UpgradeResponse.ResponseData.Cloudpaging.LatestVersion);
                Assert.Null(TestMachine.Read(StreamingCoreSettings, "DisableLocalPaging"));
                launcher.DetachHandlers();
            }
        }

        [Fact]
        public void APreDeployedPlayerIsInstalledFirstUnlessDisabled()
        {
            using (var client = UpdateCheckClient("pre-deploy", out var launcher))
            {
                Assert.True(CheckForUpdates(client));
                Assert.Equal(1, TestMachine.Read(StreamingCoreSettings, "DisableLocalPaging"));
                launcher.DetachHandlers();
            }
            using (var client = UpdateCheckClient("pre-deploy", out var launcher))
            {
                Registry.LocalMachine.CreateSubKey(TestMachine.ElmerixKey).SetValue("DisablePreDeploy", "1");

                Assert.True(CheckForUpdates(client));
                Assert.Null(TestMachine.Read(StreamingCoreSettings, "DisableLocalPaging"));
                launcher.DetachHandlers();
            }
        }

        [Fact]
        public void AHubThatDoesNotAnswerStillLetsTheStartGoOn()
        {
            using (var client = UpdateCheckClient("pre-deploy", out var launcher))
            {
                client.Hub.Dispose();

                Assert.True(CheckForUpdates(client));
                Assert.Null(client.Context.Session.UpgradeResponse);
                Assert.Equal(client.Context.Session.Language.HubCommunicationError, launcher.LauncherInstallationStatusText);
                launcher.DetachHandlers();
            }
        }

        [Fact]
        public void ACentralApiFailureWithoutItsDataEndsTheVersioningWithNull()
        {
            ClientMachine.Prepare();
            var context = Program.CreateContext(new string[0]);
            Registry.LocalMachine.CreateSubKey(TestMachine.ElmerixKey).SetValue("InstitutionId", "inst-1");
            var port = ClientMachine.FreePort();
            using (var centralApi = new HttpListener())
            {
                centralApi.Prefixes.Add("http://127.0.0.1:" + port + "/");
                centralApi.Start();
                centralApi.BeginGetContext(result =>
                {
                    var answer = centralApi.EndGetContext(result).Response;
                    var body = Encoding.UTF8.GetBytes("{\"institution-response\":{\"result\":\"failure\"}}");
                    answer.OutputStream.Write(body, 0, body.Length);
                    answer.Close();
                }, null);
                var configuration = context.Session.ConfigurationBuilder;
                configuration.ApplicationConfiguration.GeneralConfiguration.VersioningLocation = "http://127.0.0.1:" + port + "/";

                Assert.Null(new HubHttpClient(configuration, context.Session.Logger).GetVersioningData().Result);
            }
        }

        /// <summary>A local launch request, as the portal's protocol link carries it.</summary>
        private static string ProtocolMessage(string executable)
        {
            return "elmerixhub://" + Uri.EscapeDataString(ClientHarness.Request("application-launch", "local",
                new JObject { { "launch-exe", executable } }).ToString(Newtonsoft.Json.Formatting.None));
        }

        [Fact]
        public void ARetrievedMessageIsProcessedAsTheRequestItHolds()
        {
            using (var client = new ClientHarness(new JObject()))
            {
                var folder = TestMachine.NewFolder();
                var marker = Path.Combine(folder, "launched");
                client.Hub.Data["messages"] = new JObject { { "m-1", ProtocolMessage(TestMachine.Script(folder, "tool.exe", "touch \"" + marker + "\"")) } };
                var processed = false;
                client.Mediator.LaunchRequestProcessed += (s, e) => processed = true;

                client.Post(ClientHarness.Request("retrieve-message", "", new JObject { { "request-url", client.Hub.Url + "api/messages" }, { "message-id", "m-1" } }));

                Assert.True(ClientMachine.PumpUntil(() => processed && File.Exists(marker)));
            }
        }

        [Fact]
        public void AnUnknownMessageIdEndsInTheLaunchError()
        {
            using (var client = new ClientHarness(new JObject()))
            {
                client.Post(ClientHarness.Request("retrieve-message", "", new JObject { { "request-url", client.Hub.Url + "api/messages" }, { "message-id", "m-9" } }));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.ValidationStatusText == client.Context.Session.Language.LaunchError));
            }
        }

        [Fact]
        public void AnotherMessageFormatShowsTheUpdateStateAndUpdateNowStartsTheUpdate()
        {
            using (var client = new ClientHarness(null))
            {
                var requested = false;
                var initialised = false;
                client.Mediator.UpdateApplicationRequested += (s, e) => requested = true;
                client.Mediator.UpdateApplicationInitialised += (s, e) => initialised = true;

                client.Post(ClientHarness.Request("validate", "", new JObject(), messageFormat: "2"));

                Assert.True(ClientMachine.PumpUntil(() => requested && client.Controller.IsUpdateButtonVisible));
                var language = client.Context.Session.Language;
                Assert.Equal(language.UpdateRequired, client.Controller.MainStateText);
                Assert.Equal(language.UpdateNowButton, client.Controller.UpdateButtonText);
                Assert.Equal(language.LaterButton, client.Controller.LaterButtonText);
                Assert.False(client.Controller.IsCloseButtonVisible);

                client.Controller.UpdateApplicationCommand.Execute(null);
                Assert.True(ClientMachine.PumpUntil(() => initialised));
            }
        }

        [Fact]
        public void AManualRequestFromTheProgramArgumentRaisesItsTypedEvent()
        {
            using (var client = new ClientHarness(null, attach: false))
            {
                client.Start();
                client.Controller.DetachHandlers();
                DataRequestEventArgs<JsonLocalLaunchRequest> received = null;
                client.Context.Services.DataRequestService.LocalLaunchRequestReceived += (s, e) => received = e;

                client.Context.Services.DataRequestService.ProcessManualRequest(ProtocolMessage("/opt/tool.exe"));

                Assert.Equal("/opt/tool.exe", received.RequestData.RequestBody.Parameters.LaunchExe);
            }
        }

        [Fact]
        public void CloseLaterAndRebootRaiseTheirMediatorEvents()
        {
            using (var client = new ClientHarness(null))
            {
                var closed = 0;
                var restart = false;
                client.Mediator.CloseApplicationRequested += (s, e) => closed++;
                client.Mediator.RestartWindows += (s, e) => restart = true;

                client.Controller.CloseApplicationCommand.Execute(null);
                client.Controller.RestartWindowsCommand.Execute(null);

                Assert.Equal(1, closed);
                Assert.True(restart);
            }
        }
    }
}
