/*
 * Static helpers that check whether a process with a given name is running and start executables.
 * StartAdminProcess swallows every failure. The two other starters rethrow to their callers.
 */
using System;
using System.Diagnostics;

namespace Utilities.Process
{
    public class ProcessManager
    {
        /// <summary>
        /// Matches by process name as GetProcessesByName expects it, without path or ".exe"
        /// extension; true if at least one instance exists.
        /// </summary>
        public static bool CheckProcessRunning(string processName)
        {
            var processesWithSpecifiedName = System.Diagnostics.Process.GetProcessesByName(processName);
            if (processesWithSpecifiedName.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The "runas" verb with shell execute asks Windows to start the program elevated. Any
        /// failure, including the user declining the prompt, is silently ignored, so callers cannot
        /// tell whether it started.
        /// </summary>
        public static void StartAdminProcess(string fullProcessName)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(fullProcessName)
                {
                    Verb = "runas",
                    UseShellExecute = true
                });
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// parameters are passed as one command-line string; quoting of arguments with spaces is
        /// the caller's job.
        /// </summary>
        public static void StartProcessWithArguments(string fullProcessName, string parameters)
        {
            try
            {
                System.Diagnostics.Process.Start(new ProcessStartInfo(fullProcessName)
                {
                    Arguments = parameters
                });
            }
            catch (Exception e)
            {
                // Rethrows the caught exception, so a missing file or start error reaches the
                // caller.
                throw e;
            }
        }

        /// <summary>
        /// Starts the executable with no arguments; start failures propagate to the caller.
        /// </summary>
        public static void StartProcess(string fullProcessName)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(fullProcessName);
                System.Diagnostics.Process.Start(info);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
    }
}
