/*
 * Names an account and a backup server, and both are required; with no namespace argument, the
 * contract namespace derives from the CLR namespace.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetAccountBackupMetadataServerRequest
    {
        [DataMember(IsRequired = true)]
        public string AccountName { get; set; }

        [DataMember(IsRequired = true)]
        public string BackupServerName { get; set; }
    }
}
