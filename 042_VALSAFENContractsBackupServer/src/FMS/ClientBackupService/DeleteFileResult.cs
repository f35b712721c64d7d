/*
 * Reply to a single-file delete, holding only an optional MethodResult that stays null if absent.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "DeleteFileResult", Namespace = "filevault.example")]
    public class DeleteFileResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
