/*
 * Reply to the cancel request, holding only a MethodResult.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    public class BeginCancelDeleteFoldersResult
    {
        [DataMember(IsRequired = true)]
        public MethodResult MethodResult { get; set; }
    }
}
