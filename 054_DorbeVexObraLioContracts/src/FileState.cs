/*
 * Progress of one file in a backup, used in BackupStateCounters' file list and last updated file.
 * Status is free text, not the FileStatus enum.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DebuggerDisplay("{Name}, {Progress}/{Size}, {Status}")]
    [DataContract]
    public class FileState
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public long Progress { get; set; }

        [DataMember]
        public bool Updated { get; set; }
    }
}
