using JallaTiaUpdaterService.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace JallaTiaUpdaterService.Manager
{
    class FileManager
    {
        public int InstallFiles(string packageFolder, string installationFolder)
        {
            try
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JallaTia service started installing update package", EventLogEntryType.Information);
                DirectoryInfo packageFolderInfo = new DirectoryInfo(packageFolder);
                foreach (FileInfo updateFile in packageFolderInfo.GetFiles())
                {
                    if (updateFile.Name.EndsWith(".reg"))
                    {
                        EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JallaTia service adding updated registry entries", EventLogEntryType.Information);
                        
                        //Open registry file
                        Process reg = Process.Start("regedit.exe", "/s \"" + updateFile.FullName + "\"");
                        reg.WaitForExit();
                    }
                    else
                    {
                        //Copy file across whilst overwriting
                        string pathToFile = Path.Combine(installationFolder, updateFile.Name);
                        FileInfo userFile = new FileInfo(pathToFile);
                        if(IsFileLocked(userFile))
                        {
                            string pathToRename = pathToFile + ".tmp";
                            while (File.Exists(pathToRename))
                            {
                                pathToRename += ".tmp";
                            }
                            userFile.MoveTo(pathToRename);
                        }
                        EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JallaTia service copying file : " + updateFile.FullName, EventLogEntryType.Information);
                        updateFile.CopyTo(pathToFile, true);
                    }
                }
            }
            catch (Exception e)
            {
                EventLog.WriteEntry(EventLogCommon.S2UPDATER_LOG_SOURCE, "JallaTia service exception while installing update package. " + e, EventLogEntryType.Error);
                return StatusCommons.FATAL_STATUS;
            }

            return StatusCommons.VALID_STATUS;
        }

        /// <summary>
        /// Checks whether the file exists and cannot be opened exclusively for writing.
        /// </summary>
        private bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            if (file.Exists)
            {
                try
                {
                    stream = file.Open(FileMode.Open, FileAccess.Write, FileShare.None);
                }
                catch (IOException)
                {
                    //the file is unavailable because it is:
                    //still being written to
                    //or being processed by another thread
                    //or does not exist (has already been processed)
                    return true;
                }
                finally
                {
                    if (stream != null)
                        stream.Close();
                }
            }

            return false;
        }
    }
}
