/*
 * Request to begin cancelling a folder deletion, identified only by the inherited credentials and
 * ProcessGuid.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "BeginCancelDeleteFoldersRequest", Namespace = "filevault.example")]
    public class BeginCancelDeleteFoldersRequest : DeleteProcessRequest
    {
    }
}
