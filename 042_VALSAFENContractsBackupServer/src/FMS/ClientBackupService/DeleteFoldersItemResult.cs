/*
 * Outcome for one folder of a deletion process: its path, its removed file count and a result
 * code.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "DeleteFoldersItemResult", Namespace = "filevault.example")]
    public class DeleteFoldersItemResult
    {
        #region Properties
        /// <summary>
        /// The explicit names match the property names, so renaming a property here leaves the wire
        /// element names unchanged.
        /// </summary>
        [DataMember(Name = "FolderPath", IsRequired = false)]
        public string FolderPath { get; set; }
        [DataMember(Name = "RemovedFileCount", IsRequired = false)]
        public int RemovedFileCount { get; set; }
        [DataMember(Name = "DeleteFolderResult", IsRequired = false)]
        public CheckDeleteFolderResult DeleteFolderResult { get; set; }

        #endregion
    }
}
