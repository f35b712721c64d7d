/*
 * A job session for a recovery run, with recovery-specific progress counters.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoveryJobSessionContract : JobSessionContract
    {
        [DataMember] public RecoveryProgressContract Progress { get; set; }
    }
}
