/*
 * Adds an IgnorePolicy flag, false by default, to the backup run request.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RunOnlineBackupJobRequest : RunBackupJobRequest
    {
        [DataMember] public bool IgnorePolicy { get; set; }
    }
}
