/*
 * Reply to starting a folder deletion. All of its data comes from ProcessResult.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "BeginDeleteFoldersResult", Namespace = "filevault.example")]
    public class BeginDeleteFoldersResult : ProcessResult
    {
        
    }
}
