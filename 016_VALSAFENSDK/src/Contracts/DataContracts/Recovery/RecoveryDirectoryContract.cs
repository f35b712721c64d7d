/*
 * Directory node in a recovery tree. Children can hold files or further directories, and FilesInfo
 * gives their counts and sizes.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Recovery
{
    [DataContract]
    public class RecoveryDirectoryContract : RecoveryItemContract
    {
        [DataMember]
        public RecoveryItemContract[] Children { get; set; }

        [DataMember]
        public CountAndSizeContract FilesInfo { get; set; }
    }
}
