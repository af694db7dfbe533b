/*
 * Builds VmwareService instances from the configuration and logger captured at construction.
 */
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Services.Factory;

namespace BrataNo.Core.Services.VmwareServiceFactory
{
    public class VmwareServiceFactory : IFactory<IVmwareService>
    {
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;
        public VmwareServiceFactory(ConfigurationBuilder configuration, ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
        }
        public IVmwareService Create()
        {
            // Each Create call returns a separate instance with its own pipe channel factory and
            // events.
            return new VmwareService(m_configuration, m_logger);
        }
    }
}
