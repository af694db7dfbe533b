/*
 * Builds the COM service on demand. The factory keeps the configuration and logger passed to its
 * constructor and hands both to each JukeboxComService that Create returns.
 */
using BrataNo.Core.Configuration;
using BrataNo.Core.Logger;
using BrataNo.Core.Services.Factory;

namespace BrataNo.Core.Services.ComService
{
	public class ComServiceFactory : IFactory<IComService>
	{
		private ConfigurationBuilder m_configuration;
		private ILogger m_logger;

		public ComServiceFactory(ConfigurationBuilder configuration, ILogger logger)
		{
			m_configuration = configuration;
			m_logger = logger;
		}

		public IComService Create()
		{
			// Each call builds a new instance; nothing is cached or shared between calls.
			return new JukeboxComService(m_configuration, m_logger);
		}
	}
}
