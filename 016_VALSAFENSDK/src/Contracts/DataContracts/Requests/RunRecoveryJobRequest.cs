/*
 * Asks for a recovery of chosen items, with a destination, conflict handling, a path-inclusion
 * flag and a pass phrase, all optional except the items.
 */
using System.Runtime.Serialization;

using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class RunRecoveryJobRequest : RunJobRequest
    {
        /// <summary>
        /// The Items array is required; null cannot be serialized, though an empty array passes the
        /// serializer.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public RecoveryItemContract[] Items { get; set; }

        [DataMember] public string RestoreDestination { get; set; }
        [DataMember] public ConflictResolutionContract ConflictResolution { get; set; }
        [DataMember] public bool IncludePath { get; set; }
        [DataMember] public string PassPhrase { get; set; }
    }
}
