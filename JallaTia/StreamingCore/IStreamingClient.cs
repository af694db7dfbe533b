/*
 * COM interface for the streaming client: lifecycle calls, a status query, and paired init and
 * uninit calls for the client and its applications.
 */
using System.Runtime.InteropServices;

namespace StreamingCore
{
	[ComImport, Guid("7A8C0A33-4584-4AEE-9FA0-667460953082"), TypeIdentifier]
	public interface IStreamingClient
	{
		[DispId(1)]
		void Initialize([In] int processId);
		[DispId(2)]
		void Uninitialize();
		[DispId(5)]
		int GetStatus();
		[DispId(6)]
		void InitClient();
		[DispId(7)]
		void UninitClient();
		[DispId(8)]
		void InitApplications();
		[DispId(9)]
		void UninitApplications();
	}
}
