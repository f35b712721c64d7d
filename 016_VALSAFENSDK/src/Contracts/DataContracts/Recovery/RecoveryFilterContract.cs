/*
 * Filter criteria for browsing recoverable items: an optional date range, an optional size range
 * in kilobytes, a file name and a path text. Any nullable member can be left unset.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoveryFilterContract
    {
        [DataMember]
        public DateTime? DateFrom { get; set; }

        [DataMember]
        public DateTime? DateTo { get; set; }

        [DataMember]
        public long? FileSizeInKbFrom { get; set; }

        [DataMember]
        public long? FileSizeInKbTo { get; set; }

        [DataMember]
        public string FileName { get; set; }

        [DataMember]
        public string PathFilter { get; set; }
    }
}
