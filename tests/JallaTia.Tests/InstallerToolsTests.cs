using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Xml;
using InstallerTools;
using Xunit;

namespace JallaTia.Tests
{
    /// <summary>The custom actions as an installer runs them: Context set, then Install or Uninstall.</summary>
    public class InstallerToolsTests
    {
        private static T Create<T>(string assemblyPath, string institutionId = null) where T : Installer, new()
        {
            var installer = new T { Context = new InstallContext() };
            installer.Context.Parameters["assemblypath"] = assemblyPath;
            if (institutionId != null)
            {
                installer.Context.Parameters["institutionId"] = institutionId;
            }
            return installer;
        }

        [Fact]
        public void RegistersEachEventSourceUnderItsOwnLog()
        {
            var sources = new[,] { { "S2JallaTiaLogger", "S2JallaTia" }, { "S2RequestClientLogger", "S2RequestClient" },
                { "S2UpdaterLogger", "S2Updater" }, { "S2ServiceLogger", "S2Service" } };
            for (var i = 0; i < sources.GetLength(0); i++)
            {
                if (EventLog.SourceExists(sources[i, 0]))
                {
                    EventLog.DeleteEventSource(sources[i, 0]);
                }
            }

            Create<EventSourceRegistration>("/tmp/InstallerTools.dll").Install(new Hashtable());

            for (var i = 0; i < sources.GetLength(0); i++)
            {
                Assert.Equal(sources[i, 1], EventLog.LogNameFromSourceName(sources[i, 0], "."));
            }
        }

        [Fact]
        public void WritesTheInstitutionIdAndRemovesItOnUninstall()
        {
            TestMachine.ResetKey(TestMachine.ElmerixKey).Close();
            var writer = Create<RegistryWriter>("/tmp/InstallerTools.dll", "inst-42");

            writer.Install(new Hashtable());
            Assert.Equal("inst-42", TestMachine.Read(TestMachine.ElmerixKey, "InstitutionId"));

            writer.Uninstall(new Hashtable());
            Assert.Null(TestMachine.Read(TestMachine.ElmerixKey, "InstitutionId"));
        }

        [Fact]
        public void WritesNothingWithoutTheElmerixKey()
        {
            TestMachine.ResetKey(TestMachine.ElmerixKey, false);

            Create<RegistryWriter>("/tmp/InstallerTools.dll", "inst-42").Install(new Hashtable());

            Assert.Null(TestMachine.Read(TestMachine.ElmerixKey, "InstitutionId"));
        }

        [Fact]
        public void RegistersBothTasksFromTheShippedTemplates()
        {
            var installDir = TestMachine.NewFolder();
            var tasks = TestMachine.NewFolder();
            var shipped = Path.Combine(TestMachine.RepositoryRoot, "InstallerTools");
            File.Copy(Path.Combine(shipped, "S2Updater.xml"), Path.Combine(installDir, "S2Updater.xml"));
            File.Copy(Path.Combine(shipped, "S2Startup.xml"), Path.Combine(installDir, "S2Startup.xml"));
            System.Environment.SetEnvironmentVariable("SCHTASKS_DIR", tasks);
            var scheduler = Create<SetupScheduler>(Path.Combine(installDir, "InstallerTools.dll"));

            scheduler.Install(new Hashtable());

            var updater = Load(Path.Combine(tasks, "Elmerix Updater Task.xml"), out var ns);
            Assert.Equal(installDir + @"\JallaTiaUpdater.exe", updater.SelectSingleNode("//t:Command", ns).InnerText);
            var start = System.DateTime.Parse(updater.SelectSingleNode("//t:StartBoundary", ns).InnerText);
            Assert.InRange(start.TimeOfDay, System.TimeSpan.FromHours(10), System.TimeSpan.FromHours(17));
            var startup = Load(Path.Combine(tasks, "Elmerix Startup Task.xml"), out ns);
            Assert.Equal(installDir + @"\JallaTia.exe", startup.SelectSingleNode("//t:Command", ns).InnerText);

            scheduler.Uninstall(new Hashtable());
            Assert.Empty(Directory.GetFiles(tasks));
        }

        private static XmlDocument Load(string path, out XmlNamespaceManager ns)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            ns = new XmlNamespaceManager(doc.NameTable);
            ns.AddNamespace("t", "http://schemas.microsoft.com/windows/2004/02/mit/task");
            return doc;
        }

        [Fact]
        public void UninstallRemovesTmpFilesAndStopsTheApplications()
        {
            var installDir = TestMachine.NewFolder();
            using (var elmerix = TestMachine.ResetKey(TestMachine.ElmerixKey))
            {
                elmerix.SetValue("InstallDir", installDir);
            }
            File.WriteAllText(Path.Combine(installDir, "JallaTia.exe.tmp"), "old");
            File.WriteAllText(Path.Combine(installDir, "JallaTia.exe"), "current");
            var client = TestMachine.StartNamedProcess("JallaTia");
            var updater = TestMachine.StartNamedProcess("JallaTiaUpdater");
            var registration = Create<MainProcessRegistration>(Path.Combine(TestMachine.NewFolder(), "InstallerTools.dll"));

            registration.Install(new Hashtable());
            registration.Uninstall(new Hashtable());

            Assert.Equal(new[] { Path.Combine(installDir, "JallaTia.exe") }, Directory.GetFiles(installDir));
            Assert.True(client.WaitForExit(5000));
            Assert.True(updater.WaitForExit(5000));
        }

        [Fact]
        public void WithoutInstallDirTheAssemblyFolderIsCleaned()
        {
            TestMachine.ResetKey(TestMachine.ElmerixKey).Close();
            var assemblyDir = TestMachine.NewFolder();
            File.WriteAllText(Path.Combine(assemblyDir, "InstallerTools.dll.tmp"), "old");

            Create<MainProcessRegistration>(Path.Combine(assemblyDir, "InstallerTools.dll")).Uninstall(new Hashtable());

            Assert.Empty(Directory.GetFiles(assemblyDir));
        }
    }
}
