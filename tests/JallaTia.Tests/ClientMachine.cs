using System.IO;
using BrataNo.Core.Configuration.Folders;
using Microsoft.Win32;

namespace JallaTia.Tests
{
    /// <summary>What the client's tests need of this machine: a fresh configuration folder and its registry.</summary>
    public static class ClientMachine
    {
        /// <summary>Removes the client's configuration so that the start writes its defaults.</summary>
        public static void Prepare()
        {
            TestMachine.ResetKey(TestMachine.ElmerixKey).Close();
            using (var elmerix = Registry.LocalMachine.CreateSubKey(TestMachine.ElmerixKey))
            {
                elmerix.SetValue("IgnoreSCCM", "1");
            }
            if (Directory.Exists(ApplicationFolders.ConfigurationFolderPath))
            {
                Directory.Delete(ApplicationFolders.ConfigurationFolderPath, true);
            }
        }
    }
}
