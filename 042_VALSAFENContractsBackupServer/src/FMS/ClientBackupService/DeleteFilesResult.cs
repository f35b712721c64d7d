/*
 * Reply to a delete-by-path request: a MethodResult plus ExistingItems, an array of the same
 * DeleteFileByPathItem type the request sends.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "DeleteFilesResult", Namespace = "filevault.example")]
    public class DeleteFilesResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public DeleteFileByPathItem[] ExistingItems { get; set; }
    }
}
