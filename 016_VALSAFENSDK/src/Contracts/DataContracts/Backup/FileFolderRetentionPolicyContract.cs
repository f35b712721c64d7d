/*
 * Retention settings as a data contract: two on/off switches, each paired with a nullable day
 * count, one pair for unchanged items and one for deleted items.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FileFolderRetentionPolicyContract
    {
        [DataMember]
        public bool RemoveUnchangedEnabled { get; set; }

        [DataMember]
        public int? RemoveUnchangedAfterDays { get; set; }

        [DataMember]
        public bool RemoveDeletedEnabled { get; set; }

        [DataMember]
        public int? RemoveDeletedAfterDays { get; set; }
    }
}
