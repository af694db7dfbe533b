using System;
using BrataNo.Core.Configuration.Factory;
using BrataNo.Core.Context;
using BrataNo.Core.Logger;
using BrataNo.Core.Logger.WindowsLogger;
using BrataNo.Core.Services;
using BrataNo.Core.Services.ComService;
using BrataNo.Core.Services.DataRequestService;
using BrataNo.Core.Services.LauncherServiceFactory;
using BrataNo.Core.Services.VerificationService;
using BrataNo.UserInterface.Containers;
using BrataNo.UserInterface.Mediators;

namespace BrataNo
{
    /// <summary>
    /// The client's start: JallaTia.exe [elmerixhub://request].
    /// </summary>
    public static class Program
    {
        #region Methods

        [STAThread]
        public static int Main(string[] args)
        {
            var context = CreateContext(args);
            if (context == null)
            {
                return 1;
            }

            var application = new ApplicationContainer(context, new Mediator());
            return application.Run();
        }

        /// <summary>
        /// Builds the logger, configuration, language, session and every service; null when the
        /// configuration file is corrupted.
        /// </summary>
        public static ApplicationContext CreateContext(string[] args)
        {
            ILogger logger = LoggerFactory.Create();

            string errorMessage;
            var configuration = ConfigurationFactory.CreateConfiguration(logger, out errorMessage);
            if (configuration == null)
            {
                logger.LogError(typeof(Program), errorMessage);
                return null;
            }
            logger.ChangeLogLevel(configuration.ApplicationConfiguration.GeneralConfiguration.LogLevel.Value);

            var language = ConfigurationFactory.CreateLanguageData(configuration.LanguageConfiguration.Language, logger);
            var session = new Core.Session.Session(logger, configuration, language, args);

            var services = new ServiceRegistry(
                null,
                new DataRequestService(configuration, logger),
                new VerificationServiceFactory(configuration, logger).Create(),
                new LauncherServiceFactory(configuration, logger).Create(),
                new ComServiceFactory(configuration, logger).Create(),
                new SccmComServiceFactory(configuration, logger).Create(),
                new Core.Services.VmwareServiceFactory.VmwareServiceFactory(configuration, logger).Create(),
                new Core.Services.ParallelsServiceFactory.ParallelsServiceFactory(configuration, logger).Create(),
                new CitrixServiceFactory(configuration, logger).Create());

            return new ApplicationContext(services, session);
        }

        #endregion Methods
    }
}
