using BrataNo.Core.CommonTypes.Logger;
using System;

namespace BrataNo.Core.Logger
{
    /// <summary>
    /// Logging used throughout the client; BaseLogger implements it for every logger.
    /// </summary>
    public interface ILogger
    {
        void LogVerbose(object sender, string message);

        void LogInformation(object sender, string message);

        void LogWarning(object sender, string message);

        void LogError(object sender, string message);

        void LogException(object sender, Exception ex);

        void LogException(object sender, string message, Exception exception);

        /// <summary>
        /// Entries less severe than the given level are left out.
        /// </summary>
        void ChangeLogLevel(LogLevelType logLevel);
    }
}
