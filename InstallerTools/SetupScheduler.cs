/*
 * Registers two Windows scheduled tasks, one for the updater and one for the main program, from
 * XML task definitions found next to the installer assembly. For each task, Install first rewrites
 * the XML file in place, pointing its command at the installed executable and setting a random
 * start time, and then hands the file to schtasks.exe to create the task. The XML must be saved
 * before AddTask runs, because schtasks reads the file from disk. Uninstall deletes both tasks by
 * name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using System.Xml;

namespace InstallerTools
{
    [RunInstaller(true)]
    public class SetupScheduler : Installer
    {
        public const string xmlUpdater = "S2Updater.xml";
        public const string s2updater = "Elmerix Updater Task";
        public const string s2UpdaterTask = "JallaTiaUpdater.exe";

        public const string s2startup = "Elmerix Startup Task";
        public const string xmlStartup = "S2Startup.xml";
        public const string s2StartupTask = "JallaTia.exe";

        public const string divider = @"\";
        public const string taskScheduler = "schtasks.exe";

        /// <summary>
        /// These XPath queries use the command prefix, which CustomiseScheduleCommand maps to the
        /// Task Scheduler XML namespace; without that mapping the namespaced elements would not
        /// match.
        /// </summary>
        public const string commandNode = @"//command:Command";
        public const string userNode = @"//command:UserId";
        public const string argumentNode = @"//command:Arguments";
        public const string startBoundaryNode = @"//command:StartBoundary"; 

        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);
            var installPath = Path.GetDirectoryName(Context.Parameters["assemblypath"]);

            var scheduleTask = installPath + divider + xmlUpdater;
            var taskPath = installPath + divider + s2UpdaterTask;
            CustomiseScheduleCommand(scheduleTask, taskPath, false);
            AddTask(scheduleTask, s2updater);

            scheduleTask = installPath + divider + xmlStartup;
            taskPath = installPath + divider + s2StartupTask;
            CustomiseScheduleCommand(scheduleTask, taskPath, false);
            AddTask(scheduleTask, s2startup);
        }
        
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            RemoveTask(s2updater);
            RemoveTask(s2startup);
        }

        private void CustomiseScheduleCommand(string sourcePath, string taskPath, bool changeUser)
        {
            try
            {
                if ((sourcePath != null) && (taskPath != null))
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(sourcePath);

                    XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
                    ns.AddNamespace("command", "http://schemas.microsoft.com/windows/2004/02/mit/task");

                    XmlNode root = doc.DocumentElement;

                    var xmlNode = root.SelectSingleNode(commandNode, ns);
                    // Replaces the text child of the Command element with the full executable
                    // path.
                    xmlNode.FirstChild.Value = taskPath;
                    
                    xmlNode = root.SelectSingleNode(startBoundaryNode, ns);
                    if (xmlNode != null)
                    {
                        var period = new DateTime(2016, 1, 1, 10, 0, 0);
                        // Casting the tick count to int keeps its low 32 bits, and the mask clears
                        // the sign bit to give a non-negative seed that differs between runs, so
                        // separate machines get different start times.
                        var random = new Random(((int)DateTime.Now.Ticks) & 0x7FFFFFFF);
                        // The offset is up to 25200 seconds, which is seven hours after 10:00 on
                        // the fixed day; for example, 3600 gives 11:00:00, so start times spread
                        // between 10:00 and 17:00.
                        var seconds = random.Next(0, 25201);
                        CultureInfo cultureInfo = new CultureInfo("en-US");
                        var date = period.AddSeconds(seconds).ToString("yyyy-MM-ddTHH:mm:ss", cultureInfo);

                        xmlNode.InnerText = date;
                    }

                    if (changeUser)
                    {
                        xmlNode = root.SelectSingleNode(userNode, ns);
                        xmlNode.FirstChild.Value = WindowsIdentity.GetCurrent().Name;
                    }
                    doc.Save(sourcePath);
                }
            }
            catch (FileNotFoundException) { }
        }
        private void AddTask(string task, string taskName)
        {
            using Process process = new Process();
            process.StartInfo.FileName = taskScheduler;
            // /xml creates the task from the saved file and /f replaces any task of the same name,
            // so a reinstall overwrites the earlier tasks.
            process.StartInfo.Arguments = "/create /tn \"" + taskName + "\" /xml \"" + task + "\" /f";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();
            // Waiting for schtasks makes each task get created before the next XML file is edited.
            process.WaitForExit();
        }
        private void RemoveTask(string taskName)
        {
            using Process process = new Process();
            process.StartInfo.FileName = taskScheduler;
            process.StartInfo.Arguments = "/Delete /tn \"" + taskName + "\" /f";
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();
            process.WaitForExit();
        }
    }
}
