using System;
using System.IO;
using System.ServiceModel;
using BrataNo.Core.Common.Wrapper.Contract;
using JallaTiaUpdaterService;
using Microsoft.Win32;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>The updater service started through its own OnStart, called over the pipe as the client calls it.</summary>
    public class UpdaterServiceTests : IDisposable
    {
        private readonly TestService m_service;

        public UpdaterServiceTests()
        {
            TestMachine.ResetKey(TestMachine.ElmerixKey).Close();
            m_service = new TestService();
            m_service.Start();
        }

        public void Dispose()
        {
            m_service.Stop();
            m_service.Dispose();
        }

        public static IUpdaterContract Channel()
        {
            return new ChannelFactory<IUpdaterContract>(new NetNamedPipeBinding(),
                new EndpointAddress("net.pipe://localhost/Elmerix/JallaTia/JallaTiaService/PipeJallaTiaService")).CreateChannel();
        }

        [Fact]
        public void StartsThePipeHostAndStopsIt()
        {
            Assert.Equal("1.0.0.0", Channel().GetServiceVersion());

            m_service.Stop();
            var started = DateTime.UtcNow;
            Assert.ThrowsAny<Exception>(() => Channel().GetServiceVersion());
            Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(10));
        }

        [Fact]
        public void AddsDefenderExclusionsWhenThePlayerIsInstalled()
        {
            TestMachine.ResetKey(System.Management.Automation.Runspaces.Pipeline.PreferencesKey).Close();
            using (var player = TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-PLAYER}"))
            {
                player.SetValue("DisplayName", "Cloudpaging Player");
                player.SetValue("InstallLocation", "/opt/player/");
            }
            try
            {
                new JallaTiaService().Dispose();
                var processes = Registry.LocalMachine.OpenSubKey(System.Management.Automation.Runspaces.Pipeline.PreferencesKey + @"\ExclusionProcess");
                Assert.Equal(new[] { "/opt/player/CoreHelper.exe", "/opt/player/JukeboxPlayer.exe", "/opt/player/StreamingCore.exe" },
                    SortedValues(processes));
                var folders = Registry.LocalMachine.OpenSubKey(System.Management.Automation.Runspaces.Pipeline.PreferencesKey + @"\ControlledFolderAccessAllowedApplications");
                Assert.Equal(3, folders.GetValueNames().Length);
            }
            finally
            {
                TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-PLAYER}", false);
            }
        }

        private static string[] SortedValues(RegistryKey key)
        {
            var names = key.GetValueNames();
            Array.Sort(names, StringComparer.Ordinal);
            return names;
        }

        [Fact]
        public void InstallsAndUpdatesThePlayerThroughMsiexec()
        {
            TestMachine.ResetKey(@"SOFTWARE\Endeavors Technologies", false);
            var package = Path.Combine(TestMachine.NewFolder(), "player.msi");
            File.WriteAllText(package, "msi");

            Assert.Equal(0, Channel().InstallPlayer("\"" + package + "\""));
            Assert.Equal(1, TestMachine.Read(@"SOFTWARE\Endeavors Technologies\StreamingCore\Settings", "DisableLocalPaging"));
            Assert.Equal(1, TestMachine.Read(@"SOFTWARE\Endeavors Technologies\StreamingCore\Settings\Driver", "PhysicalLayerMode"));
            Assert.Equal(0, Channel().UpdatePlayer(package));
        }

        [Fact]
        public void AMissingPackageFailsWithMsiexecsCode()
        {
            TestMachine.ResetKey(@"SOFTWARE\Endeavors Technologies", false);
            var missing = Path.Combine(TestMachine.NewFolder(), "none.msi");

            // msiexec's 1619 keeps its low 8 bits in a Unix exit status.
            Assert.Equal(1619 & 0xFF, Channel().InstallPlayer(missing));
            Assert.Null(TestMachine.Read(@"SOFTWARE\Endeavors Technologies\StreamingCore\Settings", "DisableLocalPaging"));
            Assert.Equal(-101, Channel().InstallParallels(missing));
        }

        [Fact]
        public void RunsTheVmwareInstallerAndTheParallelsPackage()
        {
            var folder = TestMachine.NewFolder();
            var installer = TestMachine.Script(folder, "vmware-installer.exe", "echo \"$@\" > \"$0.args\"");
            var package = Path.Combine(folder, "parallels.msi");
            File.WriteAllText(package, "msi");

            Assert.Equal(0, Channel().InstallVmware(installer));
            Assert.Equal("/silent /norestart /s /v /qn REBOOT=ReallySuppress", File.ReadAllText(installer + ".args").Trim());
            Assert.Equal(0, Channel().InstallParallels(package));

            var failing = TestMachine.Script(folder, "failing.exe", "exit 2");
            Assert.Equal(-101, Channel().InstallVmware(failing));
        }

        [Fact]
        public void UninstallsTheUpgradeApp()
        {
            Assert.Equal(0, Channel().UninstallUpgradeApp());
        }

        [Fact]
        public void InstallsAFilePackageAndImportsItsRegistryFile()
        {
            var package = TestMachine.NewFolder();
            var target = TestMachine.NewFolder();
            File.WriteAllText(Path.Combine(package, "JallaTia.exe"), "new");
            File.WriteAllText(Path.Combine(package, "settings.reg"), "Windows Registry Editor Version 5.00");
            File.WriteAllText(Path.Combine(target, "JallaTia.exe"), "old");

            Assert.Equal(1, Channel().InstallFilePackage(package, target));
            Assert.Equal("new", File.ReadAllText(Path.Combine(target, "JallaTia.exe")));
            Assert.False(File.Exists(Path.Combine(target, "settings.reg")));
        }

        [Fact]
        public void ALockedFileIsMovedAsideAndAMissingPackageFails()
        {
            var package = TestMachine.NewFolder();
            var target = TestMachine.NewFolder();
            File.WriteAllText(Path.Combine(package, "JallaTia.exe"), "new");
            var locked = Path.Combine(target, "JallaTia.exe");
            File.WriteAllText(locked, "old");

            using (new FileStream(locked, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.Equal(1, Channel().InstallFilePackage(package, target));
            }
            Assert.Equal("new", File.ReadAllText(locked));
            Assert.Equal("old", File.ReadAllText(locked + ".tmp"));

            Assert.Equal(-1, Channel().InstallFilePackage(Path.Combine(package, "missing"), target));
        }

        [Fact]
        public void SavesVersionInstitutionBaseUrlGuidAndCitrixValues()
        {
            using (var product = TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-JALLATIA}"))
            {
                product.SetValue("Contact", "Elmerix");
                product.SetValue("Publisher", "Elmerix");
                product.SetValue("DisplayName", "JallaTia");
            }
            TestMachine.ResetKey(@"SOFTWARE\Citrix\Dazzle").Close();
            var channel = Channel();
            try
            {
                channel.UpdateVersion("2.3.4");
                Assert.Equal("2.3.4", TestMachine.Read(TestMachine.ElmerixKey, "Version"));
                Assert.Equal("2.3.4", TestMachine.Read(TestMachine.UninstallKey + @"\{TEST-JALLATIA}", "DisplayVersion"));

                Assert.True(channel.SaveInstitutionIdAndUrl("inst-1", "http://127.0.0.1:1/"));
                Assert.Equal("inst-1", TestMachine.Read(TestMachine.ElmerixKey, "InstitutionId"));
                Assert.Equal("http://127.0.0.1:1/", TestMachine.Read(TestMachine.ElmerixKey, "BaseUrl"));
                Assert.False(channel.SaveInstitutionIdAndUrl("inst-1", "http://127.0.0.1:2/"));
                Assert.Equal("http://127.0.0.1:1/", TestMachine.Read(TestMachine.ElmerixKey, "BaseUrl"));

                Assert.True(channel.SaveBaseUrl("http://127.0.0.1:3/"));
                Assert.Equal("http://127.0.0.1:3/", TestMachine.Read(TestMachine.ElmerixKey, "BaseUrl"));

                Assert.True(channel.GenerateAndSaveGuid());
                Guid.Parse((string)TestMachine.Read(@"Software\Microsoft\Windows\CurrentVersion", "S2WindowsID"));

                Assert.True(channel.SetUpCitrixRegistry());
                Assert.Equal("1", TestMachine.Read(@"SOFTWARE\Citrix\Dazzle", "InitialRefreshMinMs"));
                Assert.Equal("1", TestMachine.Read(@"SOFTWARE\Citrix\Dazzle", "InitialRefreshMaxMs"));
            }
            finally
            {
                TestMachine.ResetKey(TestMachine.UninstallKey + @"\{TEST-JALLATIA}", false);
            }
        }

        [Fact]
        public void AnEmptyBaseUrlIsSavedEmptyAndCitrixWithoutReceiverFails()
        {
            var channel = Channel();
            Assert.True(channel.SaveBaseUrl(null));
            Assert.Equal("", TestMachine.Read(TestMachine.ElmerixKey, "BaseUrl"));

            TestMachine.ResetKey(@"SOFTWARE\Citrix", false);
            Assert.False(channel.SetUpCitrixRegistry());
        }

        [Fact]
        public void KillsEveryAuthManSvr()
        {
            var process = TestMachine.StartNamedProcess("AuthManSvr");

            Assert.True(Channel().KillAllAuthManSvr());
            Assert.True(process.WaitForExit(5000));
        }
    }

    /// <summary>The updater service, started through its own OnStart as the SCM starts it.</summary>
    public class TestService : JallaTiaService
    {
        public void Start()
        {
            OnStart(new string[0]);
        }
    }
}
