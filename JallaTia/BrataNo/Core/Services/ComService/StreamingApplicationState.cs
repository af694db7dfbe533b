namespace BrataNo.Core.Services.ComService
{
	/// <summary>
	/// Flag values, so several can be set together; test with bitwise AND. Error is the top bit and
	/// can accompany any stage.
	/// </summary>
	internal static class StreamingApplicationState
	{
		public const uint Invalid = (uint)0x00;
		public const uint Registered = (uint)0x01;
		public const uint Loading = (uint)0x02;
		public const uint Loaded = (uint)0x04;
		public const uint Mounting = (uint)0x08;
		public const uint Mounted = (uint)0x10;
		public const uint Launching = (uint)0x20;
		public const uint Running = (uint)0x40;
		public const uint Error = (uint)0x80000000;
	}
}
