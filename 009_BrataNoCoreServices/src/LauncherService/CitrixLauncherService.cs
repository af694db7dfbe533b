using System;
using System.ServiceModel;
using BrataNo.Core.Common.Wrapper.Contract;
using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using System.Threading.Tasks;

namespace BrataNo.Core.Services.LauncherService
{
    public class CitrixLauncherService : ICitrixService
    {
        private readonly ChannelFactory<IUpdaterContract> serviceChannelFactory;
        private readonly ConfigurationBuilder m_configuration;
        private readonly ILogger m_logger;

        private const string LaunchMethod = "launch";
        private const string QuickLaunchMethod = "qlaunch";

        /// <summary>
        /// Builds the factory for the local desktop helper service. Only the factory is created
        /// here; no channel is opened and nothing is sent.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            // Every timeout is set to fifteen minutes, so an open, send or receive on this pipe
            // waits that long before the call fails.
            var mBinding = new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0,15,0),
                SendTimeout = new TimeSpan(0, 15, 0)
            };

            // The pipe address is fixed to localhost and is not taken from configuration, so the
            // helper service must listen on exactly this name.
            var mEndpointAddress = new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService");

            var mServiceChannelFactory = new ChannelFactory<IUpdaterContract>(mBinding, mEndpointAddress);

            return mServiceChannelFactory;
        }

        public CitrixLauncherService(ConfigurationBuilder configuration, ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
            // The factory is built once per instance and kept for the instance's lifetime.
            serviceChannelFactory = GetServiceChannelFactory();
        }

        /// <summary>
        /// The public events forward add and remove to these private fields; LaunchCitrixResource
        /// raises them.
        /// </summary>
        private event EventHandler citrixLaunchSuccess;
        public event EventHandler CitrixLaunchSuccess
        {
            add { this.citrixLaunchSuccess += value; }
            remove { this.citrixLaunchSuccess -= value; }
        }

        private event EventHandler citrixLaunchError;
        public event EventHandler CitrixLaunchError
        {
            add { this.citrixLaunchError += value; }
            remove { this.citrixLaunchError -= value; }
        }

        private event EventHandler citrixLaunchProgress;
        public event EventHandler CitrixLaunchProgress
        {
            add { this.citrixLaunchProgress += value; }
            remove { this.citrixLaunchProgress -= value; }
        }

        /// <summary>
        /// Returns at once; starts SelfService with the command line of the request's launch method,
        /// from the Citrix data that the last validation cached: "launch" runs the resource's
        /// cached launch command line, "qlaunch" asks SelfService for the resource by name.
        /// </summary>
        public void LaunchCitrixResource(JsonCitrixLaunchRequest request)
        {
            Task.Run(() =>
            {
                try
                {
                    var parameters = request.RequestBody.Parameters;
                    string selfServiceLauncher;
                    var launchLines = Utilities.Json.JsonSerializer.LoadCitrixData(out selfServiceLauncher);
                    AlertSimpleEvent(citrixLaunchProgress);

                    string arguments;
                    switch (parameters.LaunchMethod)
                    {
                        case LaunchMethod:
                            arguments = launchLines[parameters.ServerHost + parameters.ResourceName];
                            break;
                        case QuickLaunchMethod:
                            arguments = "-qlaunch \"" + parameters.ResourceName + "\"";
                            break;
                        default:
                            m_logger.LogError(this, "Unknown Citrix launch method: " + parameters.LaunchMethod);
                            AlertSimpleEvent(citrixLaunchError);
                            return;
                    }

                    if (!string.IsNullOrEmpty(parameters.CmdLineParams))
                    {
                        arguments += " " + parameters.CmdLineParams;
                    }

                    m_logger.LogInformation(this, "Launching Citrix resource: " + selfServiceLauncher + " " + arguments);
                    System.Diagnostics.Process.Start(selfServiceLauncher, arguments);
                    AlertSimpleEvent(citrixLaunchSuccess);
                }
                catch (Exception ex)
                {
                    m_logger.LogException(this, "Exception caught while launching Citrix resource.", ex);
                    AlertSimpleEvent(citrixLaunchError);
                }
            });
        }

        protected void AlertSimpleEvent(EventHandler handler)
        {
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool IsCitrixInstalled()
        {
            // Always reports true.
            var mCitrixInstalled = true;
            return mCitrixInstalled;
        }
    }
}
