/*
 * Describes one path in a backup set's Items array, with its type, its size, and its exclusion and
 * live-protect flags.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetItem
    {
        /// <summary>
        /// Null when the element is absent, so an item can be sent without an id; all other members
        /// are required and must be present.
        /// </summary>
        [DataMember]
        public int? ItemId { get; set; }

        [DataMember(IsRequired = true)]
        public BackupSetItemType ItemType { get; set; }

        [DataMember(IsRequired = true)]
        public string Path { get; set; }

        [DataMember(IsRequired = true)]
        public long TotalSizeBytes { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsLiveProtect { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsExcluded { get; set; }
    }
}
