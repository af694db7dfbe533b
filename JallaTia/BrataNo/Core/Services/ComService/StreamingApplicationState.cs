/*
 * Application states as single-bit flags, so a state word can be tested with a bitwise AND; Error
 * uses the top bit.
 */
namespace BrataNo.Core.Services.ComService
{
	internal static class StreamingApplicationState
	{
		/// <summary>
		/// Invalid is zero, so an AND test never matches it; compare it with equality.
		/// </summary>
		public const uint Invalid = 0x00;
		public const uint Registered = 0x01;
		public const uint Loading = 0x02;
		public const uint Loaded = 0x04;
		public const uint Mounting = 0x08;
		public const uint Mounted = 0x10;
		public const uint Launching = 0x20;
		public const uint Running = 0x40;
		public const uint Error = 0x80000000;
	}
}
