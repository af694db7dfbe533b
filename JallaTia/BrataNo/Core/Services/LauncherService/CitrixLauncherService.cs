/*
 * Wraps a WCF channel factory for a named-pipe connection to a local service behind the
 * ICitrixService interface. The factory is built once, in the constructor, and kept for the
 * object's lifetime. Launch outcomes are exposed as three public events that forward subscriptions
 * to private backing events.
 */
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

        /// <summary>
        /// Sets all four binding timeouts to 15 minutes (TimeSpan takes hours, minutes and seconds)
        /// and targets a fixed pipe address on localhost.
        /// </summary>
        private ChannelFactory<IUpdaterContract> GetServiceChannelFactory()
        {
            var mBinding = new NetNamedPipeBinding()
            {
                CloseTimeout = new TimeSpan(0, 15, 0),
                OpenTimeout = new TimeSpan(0, 15, 0),
                ReceiveTimeout = new TimeSpan(0,15,0),
                SendTimeout = new TimeSpan(0, 15, 0)
            };

            var mEndpointAddress = new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService");

            return new ChannelFactory<IUpdaterContract>(mBinding, mEndpointAddress);
        }

        public CitrixLauncherService(ConfigurationBuilder configuration, ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
            // The factory is built eagerly, so the binding and endpoint exist before any launch
            // request arrives.
            serviceChannelFactory = GetServiceChannelFactory();
        }

        private event EventHandler citrixLaunchSuccess;
        /// <summary>
        /// Handlers are stored on the private citrixLaunchSuccess delegate. The error and progress
        /// events below follow the same pattern.
        /// </summary>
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

        public void LaunchCitrixResource(JsonCitrixLaunchRequest request)
        {
            Task.Run(() =>
            {
                return;
            });
        }

        public bool IsCitrixInstalled()
        {
            return true;
        }
    }
}
