/*
 * Creates a new SccmComService from the configuration and logger it was built with.
 */
using BrataNo.Core.Configuration;
using Services.ComService;
using BrataNo.Core.Services.Factory;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Services.ComService
{
    public class SccmComServiceFactory : IFactory<ISccmComService>
    {
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;

        public SccmComServiceFactory(ConfigurationBuilder configuration, ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
        }

        /// <summary>
        /// Each call returns a new instance, which runs its own SCCM client detection.
        /// </summary>
        public ISccmComService Create()
        {
            return new SccmComService(m_configuration, m_logger);
        }
    }
}
