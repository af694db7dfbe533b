/*
 * Named text constants for application install states; each getter returns its own property name,
 * a form suited to the string status in SccmAppInstallStatusEventArgs.
 */
namespace BrataNo.Core.CommonTypes.Com
{
    public class SccmAppInstallStatus
    {
        public static string Installed
        {
            get { return "Installed"; }
        }

        public static string NotInstalled
        {
            get { return "NotInstalled"; }
        }

        public static string InitialNotInstalled
        {
            get { return "InitialNotInstalled"; }
        }
    }
}
