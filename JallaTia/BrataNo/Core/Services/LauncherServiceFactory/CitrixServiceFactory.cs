/*
 * Creates ICitrixService instances for the IFactory abstraction, using the configuration and
 * logger it was given.
 */
using BrataNo.Core.Services.Factory;
using BrataNo.Core.Services.LauncherService;
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;

namespace BrataNo.Core.Services.LauncherServiceFactory
{
    public class CitrixServiceFactory : IFactory<ICitrixService>
    {
        private readonly ConfigurationBuilder m_configuration;
        private readonly ILogger m_logger;

        public CitrixServiceFactory(ConfigurationBuilder configuration, ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
        }

        /// <summary>
        /// Each call returns a new CitrixLauncherService with its own channel factory. All of them
        /// share the same configuration and logger references.
        /// </summary>
        public ICitrixService Create()
        {
            return new CitrixLauncherService(m_configuration, m_logger);
        }
    }
}
