/*
 * Holds a token file path and an application GUID as two settable strings.
 */
namespace Utilities.Http
{
    public class DownloadTokenResponse
    {
        public string TokenFilePath { get; set; }
        public string ApplicationGuid { get; set; }
    }
}
