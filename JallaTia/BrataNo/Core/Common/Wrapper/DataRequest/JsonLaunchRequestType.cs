/*
 * Lists the kinds of launch request, with each value numbered explicitly so its number stays fixed
 * if members are added or reordered.
 */
namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    public enum JsonLaunchRequestType
    {
        Jukebox = 0,

        SccmLaunch = 1,

        LocalLaunch = 2,
       
        LocalAppPathLaunch = 3,

        LocalInstallerKeyLaunch = 4,

        ProtocolLaunch = 5,

        ParallelsRdpLaunch = 6,

        CitrixLaunch = 7,

        Unknown = 8,
    }
}
