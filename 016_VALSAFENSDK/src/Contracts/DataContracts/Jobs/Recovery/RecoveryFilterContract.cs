/*
 * Optional criteria for choosing recovery items: a date range, a size range in kilobytes, a file
 * name and a path filter; any nullable bound may stay unset.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoveryFilterContract
    {
        [DataMember] public DateTime? DateFrom { get; set; }
        [DataMember] public DateTime? DateTo { get; set; }

        [DataMember] public long? FileSizeInKbFrom { get; set; }
        [DataMember] public long? FileSizeInKbTo { get; set; }

        [DataMember] public string FileName { get; set; }

        [DataMember] public string PathFilter { get; set; }
    }
}
