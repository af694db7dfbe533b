/*
 * Managed view of a COM interface for streamed applications. It initializes with a process id,
 * resolves, adds or registers an application to obtain its id, queries its info and starts it.
 * TypeIdentifier marks it as an embedded interop type matched by its GUID, and DispId fixes each
 * member's dispatch number.
 */
using System.Runtime.InteropServices;

namespace StreamingCore
{
	[ComImport, Guid("E51D6014-3485-4567-BAC0-289E72937982"), TypeIdentifier]
	public interface IStreamingApplication
	{
		[DispId(1)]
		void Initialize([In] int processId);
		[DispId(2)]
		void Uninitialize();
		[DispId(3)]
		void IsInitialized();
		[DispId(5)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object GetApplicationInfo([In, MarshalAs(UnmanagedType.BStr)] string applicationId, [In] int mask);
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetApplicationIdFromLicenseId([In, MarshalAs(UnmanagedType.BStr)] string licenseId);
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string AddApplication([In, MarshalAs(UnmanagedType.BStr)] string applicationPath, [In] bool isUrl, [MarshalAs(UnmanagedType.BStr)] out string pApplicationName);
		[DispId(0xE)]
		void StartApplication([In, MarshalAs(UnmanagedType.BStr)] string applicationId);
		[DispId(0x20)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string RegisterApplication([In, MarshalAs(UnmanagedType.BStr)] string applicationPath, [In] bool isUrl, [MarshalAs(UnmanagedType.BStr)] out string pApplicationName);
	}
}
