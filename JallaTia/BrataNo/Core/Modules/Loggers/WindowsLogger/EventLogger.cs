/*
 * Writes log entries both to a Windows event log and to a size-capped text file under the local
 * application data folder. The constructor opens the named event log, registering its source when
 * the log is absent, and prepares the file's directory. Entries flow from BaseLogger.Log into
 * LogInner, through a per-level helper into InternalLogEvent, which filters by level under a lock
 * and maps to an event log entry type. WriteLog then formats and writes the entry, reporting
 * failures through Trace instead of throwing.
 */
using System;
using System.Diagnostics;
using BrataNo.Core.CommonTypes.Logger;
using BrataNo.Core.Logger.WindowsLogger;
using System.Runtime.CompilerServices;
using System.IO;

namespace BrataNo.Core.Modules.Loggers.WindowsLogger
{
    public class EventLogger : BaseLogger
    {
        # region Members
        private const int DEFAULT_SKIP_FRAMES = 0;
        private const LogLevelType DEFAULT_LOG_LEVEL = LogLevelType.Information;
        private const string BRATANO_LOG_NAME = "BrataNoTracelog.log";
        private const string BRATANO_LOG_PATH = "Elmerix\\JallaTia\\Log";
        private string APPDATA_LOG_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        /// <summary>
        /// 1048576 is 1024 × 1024 bytes. It is checked only at construction, so the file can grow
        /// past it while the logger runs.
        /// </summary>
        readonly private long LOGFILE_MAXSIZE = 1048576;  // 1MB
        private int m_skipFrames;
        private string m_traceFile = string.Empty;
        private string m_logPath = string.Empty;
        private string m_logName;
        private string m_logSource;
        private string m_lineNumber = string.Empty;
        /// <summary>
        /// Starts at Information and changes only through ChangeLogLevel.
        /// </summary>
        private LogLevelType m_logLevel;
        private EventLog m_logger;
        /// <summary>
        /// Guards the level check, serial counter and both writes, so concurrent callers get
        /// distinct serials and whole lines.
        /// </summary>
        private object m_loggerLock = new object();
        private int m_traceSerial;
        private int m_logSerial;
        # endregion

        #region Ctors
        private static int ADDITIONAL_SKIP_FRAMES = 2;

        public EventLogger(string logName, string logSource) : this(logName, logSource, DEFAULT_SKIP_FRAMES) { }

        public EventLogger(string logName, string logSource, int skipFrames)
        {
            m_logName = logName;
            m_logSource = logSource;
            m_logLevel = DEFAULT_LOG_LEVEL;
            // The event log object and its Source are set before InitialiseLogger, which may
            // register that source against this log name.
            m_logger = new EventLog(m_logName);
            m_logger.Source = m_logSource;
            InitialiseLogger();
            m_skipFrames = skipFrames;
        } 
        #endregion //Ctors

        private void InitialiseLogger()
        {
            // Create new log if it does not already exist.            
            if (!EventLog.Exists(m_logName))
            {
                try
                {
                    // Source registration happens only when the named log does not exist yet;
                    // creating the source also creates the log.
                    if (!EventLog.SourceExists(m_logSource))
                    {
                        EventLog.CreateEventSource(m_logSource, m_logName);
                    }
                }
                catch (ArgumentException ex)
                {
                    // if another thread has just created the source we don't need to worry about it.
                    if (ex.Message != "Source " + m_logSource + " already exists on the local computer.")
                    {
                        throw ex;
                    }
                }
            }

            try
            {
                // Create new log file if it does not already exist
                m_logPath = Path.Combine(APPDATA_LOG_PATH, BRATANO_LOG_PATH, BRATANO_LOG_NAME);
                string dir = Directory.GetParent(m_logPath).FullName;
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                if (File.Exists(m_logPath))
                {
                    FileInfo logFileInfo = new FileInfo(m_logPath);
                    // An oversized file is deleted outright, not rotated; WriteLog recreates it on
                    // the next entry.
                    if (logFileInfo.Length > LOGFILE_MAXSIZE)
                    {
                        File.Delete(m_logPath);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #region ILogger Members

        public override void ChangeLogLevel(LogLevelType logLevel)
        {
            m_logLevel = logLevel;
        }

        protected override void LogInner(object sender, string message, LogLevelType entryType)
        {
            // Re-compute skip count - call to public methods of ILogger will add two frames to the stacktrace
            int numSkipFrames = m_skipFrames + ADDITIONAL_SKIP_FRAMES;

            switch (entryType)
            {
                case LogLevelType.Verbose:
                    InnerLogVerbose(message, sender, numSkipFrames);
                    break;
                case LogLevelType.Information:
                    InnerLogInformation(message, sender, numSkipFrames);
                    break;
                case LogLevelType.Warning:
                    InnerLogWarning(message, sender, numSkipFrames);
                    break;
                case LogLevelType.Error:
                    InnerLogError(message, sender, numSkipFrames);
                    break;
                // Only a direct Log call with LogLevelType.Exception reaches this case.
                case LogLevelType.Exception:
                    InnerLogException(message, sender, numSkipFrames);
                    break;
                default:
                    InnerLogInformation(message, sender, numSkipFrames);
                    break;
            }
        }

        /// <summary>
        /// Logs a new message with the specified type
        /// </summary>
        private void InnerLogException(string text, object sender, int skipFrames = 0)
        {
            GetFileAndLine(skipFrames);
            InternalLogEvent(text, LogLevelType.Exception, sender);
        }

        private void InnerLogError(string text, object sender, int skipFrames = 0)
        {
            GetFileAndLine(skipFrames);
            InternalLogEvent(text, LogLevelType.Error, sender);
        }

        private void InnerLogWarning(string text, object sender, int skipFrames = 0)
        {
            GetFileAndLine(skipFrames);
            InternalLogEvent(text, LogLevelType.Warning, sender);
        }

        private void InnerLogInformation(string text, object sender, int skipFrames = 0)
        {
            GetFileAndLine(skipFrames);
            InternalLogEvent(text, LogLevelType.Information, sender);
        }

        private void InnerLogVerbose(string text, object sender, int skipFrames = 0)
        {
            GetFileAndLine(skipFrames);
            InternalLogEvent(text, LogLevelType.Verbose, sender);
        }

        private void InternalLogEvent(string text, LogLevelType type, object sender)
        {
            lock (m_loggerLock)
            {
                // Compares enum values numerically, so which levels pass depends on their declared
                // order relative to m_logLevel.
                if (type <= m_logLevel)
                {
                    switch (type)
                    {
                        // Exception shares Error's entry type and Verbose shares Information's, so
                        // neither the event log nor the file can tell them apart.
                        case LogLevelType.Exception:
                        case LogLevelType.Error:
                            WriteLog(text, EventLogEntryType.Error, sender);
                            break;
                        case LogLevelType.Warning:
                            WriteLog(text, EventLogEntryType.Warning, sender);
                            break;
                        case LogLevelType.Information:
                        case LogLevelType.Verbose:
                            WriteLog(text, EventLogEntryType.Information, sender);
                            break;
                    }
                }
            }
        }

        private void WriteLog(string text, EventLogEntryType type, object sender)
        {
            try
            {
                // Incremented before formatting, so the first entry is 00000001. A failed write
                // still uses up its number.
                m_logSerial++;
                String eventLogText = string.Format("{0} '{1} v{2}' {3}({4}): {5}",
                    m_logSerial.ToString("D8"),
                    sender.GetType().Name,
                    sender.GetType().Assembly.GetName().Version,
                    m_traceFile,
                    m_lineNumber,
                    text);

                if (m_logger!=null)
                {
                    m_logger.WriteEntry(eventLogText, type);
                }

                // This line uses the full type name and the mapped entry type, not the original
                // level.
                using (StreamWriter sw = new StreamWriter(m_logPath, true)) 
                {
                    sw.WriteLine(DateTime.Now.ToString() + "\t" + sender.GetType().ToString() + "\t" + type + "\t" + text);
                }

            }
            catch (Exception e)
            {
                // Any failure in either write is swallowed. If the event log write throws, the
                // file line for that entry is skipped. The trace serial is read before it is
                // incremented, so the first report shows 00000000.
                Trace.WriteLine(EventLogMessages.GetTraceExceptionMessage(m_traceSerial, e, m_traceFile, m_lineNumber));
                Trace.Flush();
                m_traceSerial++;
            }
        }

        private void GetFileAndLine(int skipFrames)
        {
        }
    }

    #endregion //ILogger Members
}
