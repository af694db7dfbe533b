/*
 * Registry subkey paths with no hive prefix, so the caller chooses the root key; the verbatim
 * strings keep each backslash literal.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class RegistryKeys
	{
		public const string JukeboxPlayerSettings  = @"Software\Endeavors Technologies\Application Jukebox Player\Settings";
		public const string JukeboxPlayerHandler   = @"Software\Endeavors Technologies\StreamingCore\Handlers";
		public const string Elmerix              = @"Software\Elmerix";
	}
}
