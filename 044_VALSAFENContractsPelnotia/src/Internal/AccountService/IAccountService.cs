/*
 * Declares the internal WCF contract for account-level data, registered under the endpoint
 * identifier Internal_AccountService. Its calls cover purge work (listing users and expired
 * accounts ready for purge, fetching an account to purge and marking it purged), lookups keyed by
 * a bare user name, and calls that carry their parameters in request objects. The interface holds
 * no state, so any order between calls is set by the service behind it.
 */
using System.Collections.Generic;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [ServiceContract]
	[EndpointIdentifier("Internal_AccountService")]
    public interface IAccountService
    {
        [OperationContract]
		MonitoredUsersEventsToPurgeResponse GetUsersReadyForCmHistoryPurge(MonitoredUsersEventsToPurgeRequest request);

        [OperationContract]
        AccountToPurgeResponse GetAccountToPurge(AccountToPurgeRequest request);

        [OperationContract] 
        SetPurgedAccountResponse SetPurgedAccount(SetPurgedAccountRequest request);

        [OperationContract]
        AccountInfo GetAccountInfo(string userName);

        [OperationContract]
        GetEncKeyResult GetEncKey(string userName, string password);

        [OperationContract]
        GetDecryptedPasswordResult GetDecryptedPassword(string username);

        [OperationContract]
        GetMonitoringStatusResponse GetMonitoringStatus(GetMonitoringStatusRequest request);

        /// <summary>
        /// Looks up by user name alone, while GetAccountBackupMetadataServer returns the same type
        /// from a request object.
        /// </summary>
        [OperationContract]
        BackupMetadataServer GetAccountBackupMetadataServers(string userName);

        [OperationContract]
        ExpiredAccountsToPurgeResponse GetExpiredAccountsForCmPurge(ExpiredAccountsToPurgeRequest request);

        [OperationContract]
        BackupMetadataServer GetAccountBackupMetadataServer(GetAccountBackupMetadataServerRequest request);

        [OperationContract]
        List<UserReplicationToDc> GetUserReplicationsToDc(string userName);

        [OperationContract]
	    GetInternalAccountvalleLinConfigurationsResult GetAccountvalleLinConfigurations(GetInternalAccountvalleLinConfigurationsRequest request);
    }
}
