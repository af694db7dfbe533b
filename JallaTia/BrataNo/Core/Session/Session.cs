using BrataNo.Core.Common.Wrapper.DataRequest;
using BrataNo.Core.Configuration;
using BrataNo.Core.Configuration.Language;
using BrataNo.Core.Logger;
using System;

namespace BrataNo.Core.Session
{
    /// <summary>
    /// Only UpgradeResponse can be set after construction; everything else is fixed by the
    /// constructor.
    /// </summary>
    public class Session : IDisposable
    {
        #region --- constructors ---

        /// <summary>
        /// Stores the given references as they are, without null checks or copies, so later changes
        /// to the arguments array show through ProgramArguments.
        /// </summary>
        public Session(ILogger logger, ConfigurationBuilder configurationBuilder, LanguageData language, string[] programArguments)
        {
            this.Logger = logger;
            this.ConfigurationBuilder = configurationBuilder;
            this.Language = language;
            this.ProgramArguments = programArguments;
        }

        #endregion

        #region --- properties ---

        /// <summary>
        /// Logger.
        /// </summary>
        public ILogger Logger { get; private set; }

        /// <summary>
        /// Access for entire configuration file.
        /// </summary>
        public ConfigurationBuilder ConfigurationBuilder { get; private set; }

        /// <summary>
        /// Access for entire language file.
        /// </summary>
        public LanguageData Language { get; private set; }

        /// <summary>
        /// Arguments from program start.
        /// </summary>
        public string[] ProgramArguments { get; private set; }

        /// <summary>
        /// Indicates if the first program argument is set.
        /// </summary>
        public bool AppStartedManually
        {
            get
            {
                // True only when there is at least one argument and the first is not null; an
                // empty array gives false. A null array throws here, because the constructor does
                // not check it.
                if (ProgramArguments.Length > 0 && ProgramArguments[0] != null)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Response from upgrade server.
        /// </summary>
        public JsonUpgradeResponse UpgradeResponse { get; set; }
        #endregion

        #region --- IDisposable Support ---

        public void Dispose()
        {
        }

        #endregion
    }
}
