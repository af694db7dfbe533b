/*
 * Registry value names. Default is null, which the .NET registry API reads as a key's unnamed
 * default value.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class RegistryValues
	{
		public const string BringToFront = "BringToFront";
		public const string Default = null;
		public const string HideCPPlayerDuringLaunch = "HideCPPlayerDuringLaunch";
	}
}
