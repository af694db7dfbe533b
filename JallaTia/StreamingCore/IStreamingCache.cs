/*
 * COM interface for the streaming cache, offering only lifecycle calls keyed by process id.
 */
using System.Runtime.InteropServices;

namespace StreamingCore
{
	[ComImport, TypeIdentifier, Guid("6C24F812-3A5E-4707-BC54-AD03B45E6C82")]
	public interface IStreamingCache
	{
		[DispId(1)]
		void Initialize([In] int processId);
		[DispId(2)]
		void Uninitialize();
	}
}
