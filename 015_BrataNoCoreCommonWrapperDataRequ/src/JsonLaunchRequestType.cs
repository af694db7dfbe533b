namespace BrataNo.Core.Common.Wrapper.DataRequest
{
    /// <summary>
    /// The numbers travel on the wire; keep existing values and append new ones instead of
    /// renumbering.
    /// </summary>
    public enum JsonLaunchRequestType
    {
        Jukebox = 0,

        Sccm = 1,

        Local = 2,
       
        LocalAppPath = 3,

        LocalInstallerKey = 4,

        Protocol = 5,

        ParallelsRdp = 6,

        Citrix = 7,    
    }
}
