/*
 * Produces a new JukeboxLauncherService on each Create call, passing on the configuration and
 * logger given to the factory's constructor.
 */
using BrataNo.Core.Configuration;
using BrataNo.Core.Services.Factory;
using BrataNo.Core.Logger;
using BrataNo.Core.Services.LauncherService;

namespace BrataNo.Core.Services.LauncherServiceFactory
{
    public class LauncherServiceFactory : IFactory<ILauncherService>
    {
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;

        public LauncherServiceFactory(
            ConfigurationBuilder configuration,
            ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
        }

        /// <summary>
        /// No instance is cached, so each result builds its own pipe channel factory and keeps its
        /// own download path.
        /// </summary>
        public ILauncherService Create()
        {
            return new JukeboxLauncherService(
                m_configuration,
                m_logger);
        }
    }
}
