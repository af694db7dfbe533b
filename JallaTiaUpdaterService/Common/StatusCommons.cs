namespace JallaTiaUpdaterService.Common
{
    public abstract class StatusCommons
    {
        protected StatusCommons()
        {
        }

        public static readonly int INVALID_STATUS = -101;
        public static readonly int FATAL_STATUS = -1;
        public static readonly int VALID_STATUS = 1;
    }
}
