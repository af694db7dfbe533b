/*
 * Contract for data transfer. It posts validation data to a given URI, checks a package version
 * string, downloads a package from a URL to an output location, and applies a downloaded package.
 * Download progress is reported as an int and an apply error carries a bool.
 */
using System;
using BrataNo.Core.Common.Wrapper.DataRequest;

namespace BrataNo.Core.Services
{
    public interface ITransferService
    {
        event EventHandler ValidationDataSent;
        event EventHandler PackageDownloaded;
        event EventHandler<int> PackageDownloadProgressChanged;
        event EventHandler PackageDownloadError;
        event EventHandler PackageApplied;
        event EventHandler<bool> PackageApplyError;

        void SendValidationData(Uri validationUri, JsonValidationDataRequest validationData);

        bool CheckPackageVersion(string packageVersion);

        void DownloadPackage(string downloadUrl, string outputLocation);

        void ApplyDownloadedPackage(string packageLocation);
    }
}
