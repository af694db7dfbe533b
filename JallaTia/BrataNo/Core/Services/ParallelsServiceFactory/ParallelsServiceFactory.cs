/*
 * Creates a new ParallelsService on each Create call from the configuration and logger given to
 * the factory's constructor, so every instance shares those two objects but builds its own pipe
 * channel factory.
 */
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Services.Factory;

namespace BrataNo.Core.Services.ParallelsServiceFactory
{
    public class ParallelsServiceFactory : IFactory<IParallelsService>
    {
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;
        public ParallelsServiceFactory(ConfigurationBuilder configuration,
                                       ILogger logger)
        {
            m_configuration = configuration;
            m_logger = logger;
        }

        public IParallelsService Create()
        {
            return new ParallelsService(m_configuration,
                                        m_logger);
        }
    }
}
