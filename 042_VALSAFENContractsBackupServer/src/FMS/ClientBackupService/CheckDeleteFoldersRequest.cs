/*
 * Asks about a folder-deletion process by the ProcessGuid and credentials it inherits.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [DataContract(Name = "CheckDeleteFoldersRequest", Namespace = "filevault.example")]
    public class CheckDeleteFoldersRequest : DeleteProcessRequest
    {
    }
}
