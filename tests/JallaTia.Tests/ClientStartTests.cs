using System.IO;
using System.Xml.Linq;
using BrataNo;
using BrataNo.Core.CommonTypes.Logger;
using BrataNo.Core.Configuration.Folders;
using BrataNo.UserInterface.Controllers.Common;
using BrataNo.UserInterface.Mediators;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>The context that the client's start builds.</summary>
    public class ClientStartTests
    {
        [Fact]
        public void WritesDefaultFilesAndHoldsEveryService()
        {
            ClientMachine.Prepare();

            var context = Program.CreateContext(new[] { "elmerixhub://request" });

            Assert.True(File.Exists(ApplicationFolders.ConfigurationFilePath));
            Assert.True(File.Exists(Path.Combine(ApplicationFolders.LanguageFolderPath, "English.xml")));
            Assert.Equal(LogLevelType.Information, context.Session.ConfigurationBuilder.ApplicationConfiguration.GeneralConfiguration.LogLevel);
            Assert.True(context.Session.AppStartedManually);
            var services = context.Services;
            Assert.Null(services.DataTransferService);
            Assert.All(new object[] { services.DataRequestService, services.VerificationService, services.LauncherService,
                services.ComService, services.SccmComService, services.VmwareService, services.ParallelsService, services.CitrixService },
                Assert.NotNull);
        }

        [Fact]
        public void AppliesTheConfiguredLanguageAndLogLevel()
        {
            ClientMachine.Prepare();
            Program.CreateContext(new string[0]);
            var config = XDocument.Load(ApplicationFolders.ConfigurationFilePath);
            config.Root.Element("LanguageConfiguration").Element("Language").Value = "German";
            config.Root.Element("ApplicationConfiguration").Element("GeneralConfiguration").Element("LogLevel").Value = "Verbose";
            config.Save(ApplicationFolders.ConfigurationFilePath);
            var german = Path.Combine(ApplicationFolders.LanguageFolderPath, "German.xml");
            var texts = XDocument.Load(Path.Combine(ApplicationFolders.LanguageFolderPath, "English.xml"));
            texts.Root.Element("CloseButton").Value = "Schliessen";
            texts.Save(german);

            var context = Program.CreateContext(new string[0]);

            Assert.Equal("Schliessen", context.Session.Language.CloseButton);
            Assert.Equal(LogLevelType.Verbose, context.Session.ConfigurationBuilder.ApplicationConfiguration.GeneralConfiguration.LogLevel);
            Assert.False(context.Session.AppStartedManually);
        }

        [Fact]
        public void ACorruptedConfigurationEndsTheStart()
        {
            ClientMachine.Prepare();
            Directory.CreateDirectory(ApplicationFolders.ConfigurationFolderPath);
            File.WriteAllText(ApplicationFolders.ConfigurationFilePath, "<ConfigurationBuilder><broken");

            // Main returns 1 on a null context, before any window is made.
            Assert.Null(Program.CreateContext(new string[0]));
            Assert.Equal("<ConfigurationBuilder><broken", File.ReadAllText(ApplicationFolders.ConfigurationFilePath));
        }

        [Fact]
        public void AnUnreadableLanguageFileIsKeptAndItsDefaultsAreShown()
        {
            ClientMachine.Prepare();
            Program.CreateContext(new string[0]);
            var english = Path.Combine(ApplicationFolders.LanguageFolderPath, "English.xml");
            File.WriteAllText(english, "<LanguageData><CloseButton>Schliessen</broken");

            var context = Program.CreateContext(new string[0]);

            Assert.NotNull(context.Session.Language.CloseButton);
            Assert.Equal("<LanguageData><CloseButton>Schliessen</broken", File.ReadAllText(english));
        }

        [Fact]
        public void TheSplashClosesOnceWhenAskedTwice()
        {
            ClientMachine.Prepare();
            System.Windows.Threading.Dispatcher.CurrentDispatcher.VerifyAccess();
            var splash = new SplashScreenController(Program.CreateContext(new[] { "elmerixhub://request" }), new Mediator());

            splash.CloseSplashScreen();
            splash.CloseSplashScreen();

            Assert.True(ClientMachine.PumpUntil(() => !splash.SplashEnabled, 10));
            // A timer left over from the first call would tick again five seconds later.
            Assert.False(ClientMachine.PumpUntil(() => false, 6));
        }
    }
}
