/*
 * Pairs an item count with a size in bytes, and the DebuggerDisplay attribute shows both in the
 * debugger, for example Count:3;Size:2048.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    [DebuggerDisplay("Count:{Count};Size:{SizeBytes}")]
    public class CountAndSizeContract
    {
        [DataMember]
        public long Count { get; set; }

        [DataMember]
        public long SizeBytes { get; set; }
    }
}
