using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Services.Factory;

namespace BrataNo.Core.Services.VerificationService
{
    public class VerificationServiceFactory : IFactory<IVerificationService>
    {
        private ConfigurationBuilder m_configuration;
        private ILogger m_logger;

        /// <summary>
        /// Instantiates a VerificationServiceFactory object.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="logger">The logger.</param>
        public VerificationServiceFactory(ConfigurationBuilder configuration, ILogger logger)
        {
            // Stored as given, without null checks; Create passes any null on to
            // VerificationService.
            m_configuration = configuration;
            m_logger = logger;
        }

        /// <summary>
        /// Creates the VerificationService.
        /// </summary>
        /// <returns>A VerificationService object.</returns>
        public IVerificationService Create()
        {
            // Each call builds a new VerificationService, and every instance shares the
            // configuration builder and logger given to this factory.
            return new VerificationService(m_configuration, m_logger);
        }
    }
}
