using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Linq;
using System.Reflection;

namespace InstallerExample
{
    /// <summary>
    /// Does the installer's part for InstallerTools: loads the library, creates each
    /// [RunInstaller(true)] class, sets the parameters an installer passes and calls Install or Uninstall.
    /// Usage: InstallerExample.exe install|uninstall PATH\InstallerTools.dll [institutionId]
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length < 2 || (args[0] != "install" && args[0] != "uninstall"))
            {
                Console.Error.WriteLine("Usage: InstallerExample.exe install|uninstall PATH/InstallerTools.dll [institutionId]");
                return 2;
            }

            var assemblyPath = System.IO.Path.GetFullPath(args[1]);
            var installers = Assembly.LoadFrom(assemblyPath).GetTypes()
                .Where(t => t.GetCustomAttributes(typeof(RunInstallerAttribute), false)
                    .Cast<RunInstallerAttribute>().Any(a => a.RunInstaller));

            foreach (var type in installers)
            {
                var installer = (Installer)Activator.CreateInstance(type);
                // Mono's InstallContext does not parse /name=value, so the parameters are set here.
                installer.Context = new InstallContext();
                installer.Context.Parameters["assemblypath"] = assemblyPath;
                if (args.Length > 2)
                {
                    installer.Context.Parameters["institutionId"] = args[2];
                }

                Console.WriteLine(args[0] + ": " + type.Name);
                if (args[0] == "install")
                {
                    installer.Install(new Hashtable());
                }
                else
                {
                    installer.Uninstall(new Hashtable());
                }
            }
            return 0;
        }
    }
}
