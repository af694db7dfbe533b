using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JallaTia.Tests
{
    /// <summary>
    /// What the tests share of this machine: Mono's machine-wide registry, the Windows-program
    /// stand-ins on PATH and scratch folders.
    /// </summary>
    public static class TestMachine
    {
        public const string ElmerixKey = @"SOFTWARE\Elmerix";
        public const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public static readonly string RepositoryRoot = FindRoot();

        static TestMachine()
        {
            var bin = Path.Combine(RepositoryRoot, "stubs", "bin");
            var path = Environment.GetEnvironmentVariable("PATH") ?? "";
            if (!path.Contains(bin))
            {
                Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + path);
            }
            Registry.LocalMachine.CreateSubKey(UninstallKey).Close();
        }

        private static string FindRoot()
        {
            var dir = new DirectoryInfo(Path.GetDirectoryName(typeof(TestMachine).Assembly.Location));
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "bin")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }

        /// <summary>Deletes a HKLM key with its subkeys, then creates it empty when asked.</summary>
        public static RegistryKey ResetKey(string key, bool create = true)
        {
            Registry.LocalMachine.DeleteSubKeyTree(key, false);
            return create ? Registry.LocalMachine.CreateSubKey(key) : null;
        }

        public static object Read(string key, string value)
        {
            using (var k = Registry.LocalMachine.OpenSubKey(key))
            {
                return k?.GetValue(value);
            }
        }

        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "jallatia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>Writes an executable shell script.</summary>
        public static string Script(string folder, string name, string body)
        {
            var path = Path.Combine(folder, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        /// <summary>
        /// Compiles a small managed program (Mono runs one even without the execute bit, as a
        /// downloaded installer has none) that records its arguments in path + ".args" and exits with the code.
        /// </summary>
        public static string ManagedProgram(string path, int exitCode)
        {
            var source = "class P { static int Main(string[] a) { System.IO.File.WriteAllText(@\"" + path +
                ".args\", string.Join(\"|\", a)); return " + exitCode + "; } }";
            var result = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(
                new System.CodeDom.Compiler.CompilerParameters { GenerateExecutable = true, OutputAssembly = path }, source);
            Assert.Empty(result.Errors);
            return path;
        }

        /// <summary>Starts a long sleep under another process name.</summary>
        public static Process StartNamedProcess(string name)
        {
            var path = Path.Combine(NewFolder(), name);
            File.Copy("/bin/sleep", path);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return Process.Start(path, "60");
        }
    }
}
