/*
 * Describes one path in BackupSetScanner.Items, shaped like BackupSetItem but without size or
 * live-protect members.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetScannerItem
    {
        /// <summary>
        /// Only the id is optional and becomes null when absent; the other three members must be
        /// present.
        /// </summary>
        [DataMember]
        public int? ScannerItemId { get; set; }

        [DataMember(IsRequired = true)]
        public BackupSetItemType ItemType { get; set; }

        [DataMember(IsRequired = true)]
        public string Path { get; set; }

        [DataMember(IsRequired = true)]
        public bool IsExcluded { get; set; }
    }
}
