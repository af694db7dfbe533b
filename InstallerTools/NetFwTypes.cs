using System.Runtime.InteropServices;

namespace InstallerTools
{
    // Windows Firewall COM interop types (netfw.h, FirewallAPI.dll), declared as the Windows SDK
    // declares them, with only the members MainProcessRegistration reaches. They are called
    // through IDispatch, so each member keeps its own DispId.

    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL = 0
    }

    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplication
    {
        [DispId(1)] string Name { get; set; }

        [DispId(2)] string ProcessImageFileName { get; set; }

        [DispId(3)] NET_FW_IP_VERSION_ IpVersion { get; set; }

        [DispId(4)] NET_FW_SCOPE_ Scope { get; set; }

        [DispId(6)] bool Enabled { get; set; }
    }

    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwAuthorizedApplications
    {
        [DispId(2)] void Add(INetFwAuthorizedApplication app);
    }

    [ComImport, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwProfile
    {
        [DispId(10)] INetFwAuthorizedApplications AuthorizedApplications { get; }
    }

    [ComImport, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwPolicy
    {
        [DispId(1)] INetFwProfile CurrentProfile { get; }
    }

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface INetFwMgr
    {
        [DispId(1)] INetFwPolicy LocalPolicy { get; }
    }
}
