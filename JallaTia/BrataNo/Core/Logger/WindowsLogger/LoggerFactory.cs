/*
 * Hands out EventLogger instances as ILogger. The parameterless overload uses the built-in log
 * name and source; the other lets the caller choose both.
 */
using BrataNo.Core.CommonTypes.Logger;
using BrataNo.Core.Modules.Loggers.WindowsLogger;

namespace BrataNo.Core.Logger.WindowsLogger
{
    public class LoggerFactory
    {
        static private string BRATANO_LOG_NAME = "TelsaDex";
        static private string BRATANO_LOG_SOURCE = "TelsaDexLogger";

        static public ILogger Create()
        {
            return Create(BRATANO_LOG_NAME, BRATANO_LOG_SOURCE);
            
        }

        static public ILogger Create(string logName, string logSource)
        {
            return new EventLogger(logName, logSource);
        }
    }
}
