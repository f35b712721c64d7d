/*
 * Recovery progress as paired size and count totals for all, completed, in-progress and failed
 * items. Sizes are long and counts are int.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoveryProgressContract
    {
        [DataMember]
        public long TotalSize { get; set; }

        [DataMember]
        public long CompletedSize { get; set; }

        [DataMember]
        public long InProgressSize { get; set; }

        [DataMember]
        public int TotalCount { get; set; }

        [DataMember]
        public int InProgressCount { get; set; }

        [DataMember]
        public int CompletedCount { get; set; }

        [DataMember]
        public long FailedSize { get; set; }

        [DataMember]
        public int FailedCount { get; set; }
    }
}
