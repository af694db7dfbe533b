/*
 * Constants for reading an application's state: an array position and a flag bit.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class AppInfoArrayIndex
	{
		public const int StateIndex = 0;
	}

	internal static class AppInfo
	{
		public const int State = 0x00000001;
	}
}
