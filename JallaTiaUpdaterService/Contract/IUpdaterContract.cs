/*
 * Declares a WCF service contract in which every member marked OperationContract is a remote
 * operation a client can call. The install and uninstall operations return an int status code, and
 * the save and setup operations return a bool.
 */
using System.ServiceModel;

namespace JallaTiaUpdaterService.Contract
{
    /// <summary>
    /// ServiceContract makes the interface a WCF contract, and because it is internal the contract
    /// type is visible only inside this assembly.
    /// </summary>
    [ServiceContract]
    internal interface IUpdaterContract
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
