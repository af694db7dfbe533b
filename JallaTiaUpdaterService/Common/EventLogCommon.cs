namespace JallaTiaUpdaterService.Common
{
    class EventLogCommon
    {
        public EventLogCommon()
        {

        }

        //Name of Event Log on Windows
        public static string S2UPDATER_LOG_NAME = "S2Service";

        //Name of the application / service for our logging. 
        public static string S2UPDATER_LOG_SOURCE = "S2ServiceLogger";
    }
}
