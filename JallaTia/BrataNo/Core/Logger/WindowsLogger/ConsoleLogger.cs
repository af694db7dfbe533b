/*
 * Writes log messages to the console, sending Error-level entries to standard error and every
 * other level to standard output.
 */
using System;
using BrataNo.Core.CommonTypes.Logger;

namespace BrataNo.Core.Logger.WindowsLogger
{
    public class ConsoleLogger : BaseLogger
    {
        #region Ctors

        public ConsoleLogger() { }

        #endregion //Ctors

        #region ILogger Members

        /// <summary>
        /// Logs a new message with the specified type
        /// </summary>
        protected override void LogInner(object sender, string message, LogLevelType entryType)
        {
            // Only the message is printed; sender and level are dropped. An Exception-level entry
            // is not Error, so it goes to standard output.
            if (entryType == LogLevelType.Error)
            {
                Console.Error.WriteLine(message);
            }
            else
            {
                Console.WriteLine(message);
            }           
        }

        #endregion //ILogger Members
    }
}
