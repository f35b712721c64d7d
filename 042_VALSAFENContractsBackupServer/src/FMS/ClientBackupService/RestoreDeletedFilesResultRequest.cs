/*
 * Names a backup account and an optional system for restoring deleted files, authenticated by
 * SoapCredentials. It has the same fields as CheckStateRestoreDeletedFilesRequest except the
 * totals flag.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "RestoreDeletedFilesResultRequest", Namespace = "filevault.example")]
    public class RestoreDeletedFilesResultRequest : ISoapCredentials
    {
        [DataMember(IsRequired = true)]
        public SoapCredentials SoapCredentials { get; set; }

        [DataMember(IsRequired = true)]
        public string BackupAccountName { get; set; }

        [DataMember(IsRequired = false)]
        public string SystemName { get; set; }
    }
}
