/*
 * Carries a required list of specific file versions to delete.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "ReplicateDeleteFilesRequest", Namespace = "filevault.example")]
    public class ReplicateDeleteFilesRequest : DeleteSecureRequest, ITokenHolder
    {
        [DataMember(IsRequired = true)]
        public List<SpecificVersionToDelete> DeletedVersions { get; set; }
    }
}
