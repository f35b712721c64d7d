/*
 * WCF service contract with one operation that maps a BackupAccountPasswordRequest to a
 * BackupAccountPasswordResult, under an explicit service name and endpoint identifier.
 */
using System.ServiceModel;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.PartnerSpecific.Weltadex
{
    [EndpointIdentifier("WebAPI_PartnerSpecific_WeltadexClientService")]
    [ServiceContract(Namespace = "dorbevex.com", Name = "WeltadexClientService")]
    public interface IWeltadexClientService
    {

        /// <summary>
        /// Incoming SOAP messages reach this method only when their action matches this string.
        /// </summary>
        [OperationContract(Action = "dorbevex.com/GetBackupAccountPassword")]
        BackupAccountPasswordResult GetBackupAccountPassword(BackupAccountPasswordRequest backupAccountPasswordRequest);

    }
}
