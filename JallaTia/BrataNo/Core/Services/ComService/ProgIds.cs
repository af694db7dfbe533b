namespace BrataNo.Core.Services.ComService
{
	/// <summary>
	/// ProgIds of the Cloudpaging Player's StreamingCore COM objects that JukeboxComService creates.
	/// </summary>
	internal static class ProgIds
	{
		public const string StreamingClient = "StreamingCore.StreamingClient";
		public const string StreamingApplication = "StreamingCore.StreamingApplication";
	}
}
