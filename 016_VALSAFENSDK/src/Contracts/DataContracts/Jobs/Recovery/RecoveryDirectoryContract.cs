/*
 * A recovery tree node holding child items, files or further directories, plus a count and size
 * summary.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery
{
    [DataContract]
    public class RecoveryDirectoryContract : RecoveryItemContract
    {
        [DataMember] public RecoveryItemContract[] Children { get; set; }

        [DataMember] public CountAndSizeContract FilesInfo { get; set; }
    }
}
