/*
 * Recovery job request: the items to restore, a destination, how to resolve conflicts, whether to
 * keep paths, and a pass phrase.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Recovery;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs
{
    [DataContract]
    public class RecoveryJobContract : JobContract
    {
        /// <summary>
        /// Required in the payload. ValidateRecoveryJob also rejects a null or empty array with
        /// "RecoveryJobContract.Items must be defined".
        /// </summary>
        [DataMember(IsRequired = true)]
        public RecoveryItemContract[] Items { get; set; }

        [DataMember]
        public string RestoreDestination { get; set; }

        [DataMember]
        public ConflictResolutionContract ConflictResolution { get; set; }

        [DataMember]
        public bool IncludePath { get; set; }

        [DataMember]
        public string PassPhrase { get; set; }
    }
}
