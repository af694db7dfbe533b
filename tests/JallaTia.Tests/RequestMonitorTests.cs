using System;
using System.Net.Http;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.CommonTypes.DataRequest;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>The request monitor on the configured host and port.</summary>
    public class RequestMonitorTests
    {
        [Fact]
        public void APostedRequestRaisesItsTypedEventUntilTheControllerIsDisposed()
        {
            using (var client = new ClientHarness(null, attach: false))
            {
                client.Start();
                client.Controller.DetachHandlers();
                var service = client.Context.Services.DataRequestService;
                DataRequestEventArgs<JsonLocalLaunchRequest> received = null;
                var unknown = 0;
                service.LocalLaunchRequestReceived += (s, e) => received = e;
                service.UnknownMessageFormatReceived += (s, e) => unknown++;

                client.Post(ClientHarness.Request("application-launch", "local", new JObject { { "launch-exe", "/bin/true" } }));
                Assert.True(ClientMachine.PumpUntil(() => received != null));
                Assert.Equal("/bin/true", received.RequestData.RequestBody.Parameters.LaunchExe);

                client.Post(ClientHarness.Request("application-launch", "local", new JObject(), messageFormat: "2"));
                Assert.True(ClientMachine.PumpUntil(() => unknown == 1));

                client.Controller.Dispose();
                Assert.ThrowsAny<Exception>(() => client.Post(ClientHarness.Request("validate", "", new JObject())));
            }
        }
    }
}
