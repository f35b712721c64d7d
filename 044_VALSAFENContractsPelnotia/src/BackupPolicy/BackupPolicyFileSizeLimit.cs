/*
 * One size window for a file type: a maximum and a minimum as int counts, each with an independent
 * unit. The two bounds can therefore only be compared after both are converted to a common unit.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract(Namespace = "dorbevex.com")]
    public class BackupPolicyFileSizeLimit
    {
        [DataMember]
        public BackupPolicyFileType FileType { get; set; }

        [DataMember]
        public int MaxSize { get; set; }

        [DataMember]
        public BackupPolicySizeUnit MaxSizeUnit { get; set; }

        [DataMember]
        public int MinSize { get; set; }

        [DataMember]
        public BackupPolicySizeUnit MinSizeUnit { get; set; }
    }
}
