/*
 * Holds the launch and renewal endpoint addresses and the provider key as compile-time constants,
 * so changing them needs a rebuild.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class LaunchConstants
	{
		public const string LaunchUrl = "https://license.example:443/jukeboxserver/do/license/token/renew.tok";
		public const string RenewUrl = "https://license.example:443/jukeboxserver/do/license/token/renew.tok";
		public const string ProviderKey = "00000000-0000-0000-0000-000000000000";
	}
}
