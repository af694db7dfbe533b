/*
 * Client lifecycle statuses in sequence. Initialization rises from 0 to 4, then steps 5 and 6
 * unwind the applications and then the client.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class StreamingCoreStatus
	{
		public const int ClientNotInitialized			= 0;
		public const int InitializingClient				= 1;
		public const int ClientInitialized				= 2;
		public const int InitializingApplications		= 3;
		public const int ApplicationsInitialized		= 4;
		public const int UninitializingApplications		= 5;
		public const int UninitializingClient			= 6;
	}
}
