/*
 * Queries the state of restoring deleted files for a backup account, optionally narrowed to one
 * system. It authenticates with SoapCredentials rather than SecureRequest fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "CheckStateRestoreDeletedFilesRequest", Namespace = "filevault.example")]
    public class CheckStateRestoreDeletedFilesRequest : ISoapCredentials
    {
        [DataMember(IsRequired = true)]
        public SoapCredentials SoapCredentials { get; set; }

        [DataMember(IsRequired = true)]
        public string BackupAccountName { get; set; }

        [DataMember(IsRequired = false)]
        public string SystemName { get; set; }

        /// <summary>
        /// Required, so the caller must always say whether the available-to-restore totals are
        /// wanted.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool ExtractAvailableToRetoreTotals { get; set; }
    }
}
