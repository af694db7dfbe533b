/*
 * Gives every logger one entry path. Each level-specific public method and both exception
 * overloads forward to Log, which passes the sender, text and level unchanged to the abstract
 * LogInner that subclasses implement. ChangeLogLevel does nothing unless a subclass overrides it.
 */
using BrataNo.Core.CommonTypes.Logger;
using System;

namespace BrataNo.Core.Logger.WindowsLogger
{
    public abstract class BaseLogger : ILogger
    {
        /// <summary>
        /// Subclasses decide where and how the entry is written, and whether the level filters it.
        /// </summary>
        protected abstract void LogInner(object sender, string message, LogLevelType type);

        #region ILogger Members

        public void  LogVerbose(object sender, string message)
        {
            Log(sender, message, LogLevelType.Verbose);
        }

        public void LogInformation(object sender, string message)
        {
            Log(sender, message, LogLevelType.Information);
        }

        public void LogWarning(object sender, string message)
        {
            Log(sender, message, LogLevelType.Warning);
        }

        public void LogError(object sender, string message)
        {
            Log(sender, message, LogLevelType.Error);
        }

        public void LogException(object sender, Exception ex)
        {
            Log(sender, ex.ToString(), LogLevelType.Error);
        }

        public void LogException(object sender, string message, Exception exception)
        {
            // The message and the exception's ToString text are joined with no separator. Both
            // exception overloads report at Error level, not Exception.
            Log(sender, message + exception.ToString(), LogLevelType.Error);
        }

        public void   Log(object sender, string message, LogLevelType type)
        {
            LogInner(sender, message, type);
        }

        public virtual void ChangeLogLevel(LogLevelType logLevel) { }
        #endregion
    }
}
