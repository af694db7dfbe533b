namespace BrataNo.Core.CommonTypes.Logger
{
    /// ------------------
    /// <summary>
    /// Specifies the level of the log information.
    /// </summary>
    /// ------------------
    public enum LogLevelType
    {
        /// <summary>
        /// Values run from most to least severe, so a lower number means a more serious entry; zero
        /// names no level.
        /// </summary>
        Exception = 1,
        Error = 2,
        Warning = 3,
        Information = 4,
        Verbose = 5,
    }
}
