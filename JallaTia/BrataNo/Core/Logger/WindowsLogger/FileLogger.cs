/*
 * Appends each log entry as a tab-separated line to one file chosen at construction. The
 * constructor makes sure the file's parent directory exists. Every write opens, appends to and
 * closes the file.
 */
using BrataNo.Core.CommonTypes.Logger;
using System;
using System.IO;

namespace BrataNo.Core.Logger.WindowsLogger
{
    public class FileLogger : BaseLogger
    {
        #region Members
        private string m_filePath;
        #endregion

        #region Ctors
        public FileLogger(string filePath)
        {
            m_filePath = filePath;
            InitialiseLogger();
        }
        #endregion //Ctors

        private void InitialiseLogger()
        {
            try
            {
                // Creates the parent directory only when missing; any failure escapes the
                // constructor.
                string dir = Directory.GetParent(m_filePath).FullName;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(Directory.GetParent(m_filePath).FullName);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #region ILogger Members

        /// <summary>
        /// Logs a new message with the specified type
        /// </summary>
        protected override void LogInner(object sender, string message, LogLevelType type)
        {
            // The true flag appends, creating the file if absent. No handle stays open between
            // entries.
            using (StreamWriter sw = new StreamWriter(m_filePath, true))
                {
                    // Layout is local time, sender's full type name, level, message. A null sender
                    // throws here.
                    sw.WriteLine(DateTime.Now.ToString() + "\t" + sender.GetType().ToString() + "\t" + type + "\t" + message);
                }
        }


        #endregion //ILogger Members
    }
}
