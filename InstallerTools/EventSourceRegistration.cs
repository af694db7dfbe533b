/*
 * Registers four event log sources during installation, each bound to its own custom log, so the
 * related programs can write events under these names afterwards. Install first runs the base
 * installer, then checks and creates each source in turn. A source that already exists is left as
 * it is, so running the installer again does not fail on it.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Security.Permissions;

namespace InstallerTools
{
    [RunInstaller(true)]
    public class EventSourceRegistration : Installer
    {
        public static string S2REQUESTCLIENT_LOG_NAME = "S2RequestClient";

        public static string S2REQUESTCLIENT_LOG_SOURCE = "S2RequestClientLogger";

        public static string S2UPDATER_LOG_NAME = "S2Updater";

        public static string S2UPDATER_LOG_SOURCE = "S2UpdaterLogger";

        public static string S2UPDATERSERVICE_LOG_NAME = "S2Service";

        public static string S2UPDATERSERVICE_LOG_SOURCE = "S2ServiceLogger";

        private static string BRATANO_LOG_NAME = "S2JallaTia";

        private static string BRATANO_LOG_SOURCE = "S2JallaTiaLogger";

        [SecurityPermission(SecurityAction.Demand)]
        public override void Install(IDictionary savedState)
        {
            base.Install(savedState);

            // Create the source, if it does not already exist.
            if (!EventLog.SourceExists(BRATANO_LOG_SOURCE))
            {
                EventLog.CreateEventSource(BRATANO_LOG_SOURCE, BRATANO_LOG_NAME);
            }

            if (!EventLog.SourceExists(S2REQUESTCLIENT_LOG_SOURCE))
            {
                EventLog.CreateEventSource(S2REQUESTCLIENT_LOG_SOURCE, S2REQUESTCLIENT_LOG_NAME);
            }

            if (!EventLog.SourceExists(S2UPDATER_LOG_SOURCE))
            {
                EventLog.CreateEventSource(S2UPDATER_LOG_SOURCE, S2UPDATER_LOG_NAME);
            }

            if (!EventLog.SourceExists(S2UPDATERSERVICE_LOG_SOURCE))
            {
                EventLog.CreateEventSource(S2UPDATERSERVICE_LOG_SOURCE, S2UPDATERSERVICE_LOG_NAME);
            }
        }
    }
}
