/*
 * Identifies one file version to delete by system, folder, file name and protect date, with a row
 * number, a delta flag and a deleted-by value.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "SpecificVersionToDelete", Namespace = "filevault.example")]
    public class SpecificVersionToDelete
    {
        [DataMember]
        public Int64 RowNum { get; set; }

        [DataMember]
        public string SystemName { get; set; }

        [DataMember]
        public string FolderPath { get; set; }

        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Nullable byte, so the deleted-by value may be absent. Its codes are not defined in this
        /// contract.
        /// </summary>
        [DataMember]
        public byte? DeletedBy { get; set; }

        [DataMember]
        public DateTime FileProtectDate { get; set; }

        [DataMember]
        public bool IsDelta { get; set; }
    }
}
