/*
 * Reply to a deleted-file restore, carrying only a MethodResult that is null if the element is
 * missing.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "RestoreDeletedFilesResult", Namespace = "filevault.example")]
    public class RestoreDeletedFilesResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
