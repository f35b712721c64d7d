/*
 * State of a folder-deletion process: a required MethodResult, cancelled and completed flags, and
 * per-folder outcomes.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "CheckDeleteFoldersResult", Namespace = "filevault.example")]
    public class CheckDeleteFoldersResult
    {
        [DataMember(IsRequired = true)]
        public MethodResult MethodResult { get; set; }

        /// <summary>
        /// Optional bools, so an omitted flag arrives as false and cannot be told apart from an
        /// explicit false.
        /// </summary>
        [DataMember(IsRequired = false)]
        public bool ProcessIsCancelled { get; set; }

        [DataMember(IsRequired = false)]
        public bool ProcessIsCompleted { get; set; }

        [DataMember(IsRequired = false)]
        public List<DeleteFoldersItemResult> CheckDeleteFoldersItemResults { get; set; }
    }
}
