using System;
using System.IO;
using System.Linq;
using BrataNo;
using BrataNo.Core.Common.CommonTypes.SessionValidation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>A validate request, from the portal's post to the validation data on the hub.</summary>
    public class ValidationTests
    {
        private static JObject Validate(string returnUrl, string baseUrl)
        {
            return ClientHarness.Request("validate", "", new JObject {
                { "session-id", "session-7" }, { "return-url", returnUrl }, { "base-url", baseUrl } });
        }

        [Fact]
        public void ValidationDataOfThisMachineReachesTheHub()
        {
            using (var client = new ClientHarness(null, attach: false))
            {
                File.WriteAllText(Environment.GetEnvironmentVariable("SCCM_CLIENT_FILE"),
                    "<SccmClient ClientVersion=\"5.00.9078.1000\">" +
                    "<CCM_Application Id=\"ScopeId_1/Application_1\" Revision=\"1\" FullName=\"Editor\" InstallState=\"Installed\" />" +
                    "<CCM_Application Id=\"ScopeId_1/Application_2\" Revision=\"3\" FullName=\"Viewer\" InstallState=\"NotInstalled\" />" +
                    "</SccmClient>");
                client.Start();
                var processed = false;
                client.Mediator.ValidationRequestProcessed += (s, e) => processed = true;

                client.Post(Validate(client.Hub.Url + "api/user-session/submit-validation", client.Hub.Url));

                Assert.True(ClientMachine.PumpUntil(() => processed, 60));
                Assert.Equal(client.Hub.Url, TestMachine.Read(TestMachine.ElmerixKey, "BaseUrl"));
                Assert.Equal("inst-1", TestMachine.Read(TestMachine.ElmerixKey, "InstitutionId"));
                var data = (JObject)client.Hub.Received.Single()["client-action-response"]["response-data"];
                Assert.Equal("session-7", (string)data["session-id"]);
                Assert.Equal(Environment.MachineName, (string)data["device-info"]["device-name"]);
                Assert.False(string.IsNullOrEmpty((string)data["device-info"]["device-id"]));
                Assert.Equal(new[] { "ScopeId_1/Application_1", "ScopeId_1/Application_2" },
                    data["additional-info"]["sccm-info"]["available-applications"].Select(a => (string)a).ToArray());
                Assert.False((bool)data["additional-info"]["citrix-info"]["receiver-installed"]);
                Assert.NotNull(data["additional-info"]["local-applications"]);
            }
        }

        [Fact]
        public void AReturnUrlWhereNothingListensEndsInTheDataRequestError()
        {
            using (var client = new ClientHarness(null))
            {
                client.Post(Validate("http://127.0.0.1:" + ClientMachine.FreePort() + "/api/user-session/submit-validation", client.Hub.Url));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.IsCloseButtonVisible, 60));
                Assert.Equal(client.Context.Session.Language.DataRequestError, client.Controller.ValidationStatusText);
                Assert.Empty(client.Hub.Received);
            }
        }

        [Fact]
        public void AReturnUrlThatIsNoUrlEndsInTheValidationError()
        {
            using (var client = new ClientHarness(null))
            {
                client.Post(Validate("no url", client.Hub.Url));

                Assert.True(ClientMachine.PumpUntil(() => client.Controller.IsCloseButtonVisible, 60));
                Assert.Equal(client.Context.Session.Language.ValidationError, client.Controller.ValidationStatusText);
            }
        }

        [Fact]
        public void NoReturnUrlAndNoStoredBaseUrlFailsTheValidation()
        {
            using (new ClientHarness(null, attach: false))
            {
                var service = Program.CreateContext(new string[0]).Services.VerificationService;
                SessionValidationEventArgs validated = null;
                SessionValidationEventArgs failed = null;
                service.SessionValidated += (s, e) => validated = e;
                service.SessionValidationError += (s, e) => failed = e;

                Assert.False(service.ValidateSession("session-7", "", null, null));
                Assert.Null(validated);
                Assert.Equal("failure", failed.ValidationData.ClientActionResponse.Result);
            }
        }
    }
}
