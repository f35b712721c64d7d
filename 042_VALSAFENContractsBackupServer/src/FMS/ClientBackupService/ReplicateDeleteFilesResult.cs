/*
 * Reply to a replicated delete, holding a MethodResult and a free-text error string. Both are
 * optional and null when absent.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "ReplicateDeleteFilesResult", Namespace = "filevault.example")]
    public class ReplicateDeleteFilesResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public string ErrorStr { get; set; }
        
    }
}
