/*
 * Declares the WCF service contract through which a client asks a separate updater service to
 * install or update components, store settings, report its version and run cleanup tasks. Each
 * method marked OperationContract becomes a remote call, and the integer and boolean results come
 * back as returned by the service implementation, which decides what they mean.
 */
using System.ServiceModel;

namespace BrataNo.Core.Common.Wrapper.Contract
{
    [ServiceContract]
    public interface IUpdaterContract
    {
        [OperationContract]
        int InstallPlayer(string installPath);

        [OperationContract]
        int UpdatePlayer(string installPath);

        [OperationContract]
        void UpdateVersion(string version);

        [OperationContract]
        int InstallFilePackage(string packageFolder, string installationFolder);

        [OperationContract]
        bool SaveInstitutionIdAndUrl(string institutionId, string url);

        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        int UninstallUpgradeApp();

        [OperationContract]
        bool SaveBaseUrl(string value);

        [OperationContract]
        int InstallVmware(string installPath);

        [OperationContract]
        bool GenerateAndSaveGuid();

        [OperationContract]
        int InstallParallels(string installPath);

        [OperationContract]
        bool SetUpCitrixRegistry();

        [OperationContract]
        bool KillAllAuthManSvr();
    }
}
