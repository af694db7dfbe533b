/*
 * COM interface for streaming logging, offering only lifecycle calls keyed by process id.
 */
using System.Runtime.InteropServices;

namespace StreamingCore
{
	[ComImport, Guid("6860258F-9669-4D68-A46A-375BF7FD0182"), TypeIdentifier]
	public interface IStreamingLog
	{
		[DispId(1)]
		void Initialize([In] int processId);
		[DispId(2)]
		void Uninitialize();
	}
}
