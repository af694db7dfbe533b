/*
 * Holds a token file path together with an application GUID string, both settable.
 */
namespace BrataNo.Core.Services.DataRequestService
{
    internal class DownloadTokenResponse
    {
        public string TokenFilePath { get; set; }
        public string ApplicationGuid { get; set; }
    }
}
