/*
 * Holds a backup set's scanner configuration: scanned paths, applied filter types, size limits per
 * filter type, and two file-type strings.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetScanner
    {
        [DataMember]
        public BackupSetScannerItem[] Items { get; set; }

        [DataMember]
        public BackupSetScannerFilterType[] AppliedFilters { get; set; }

        /// <summary>
        /// Each entry names the filter type it applies to through AppliedToFilterType.
        /// </summary>
        [DataMember]
        public BackupSetScannerBySizeFilterItem[] BySizeFilterItems { get; set; }

        [DataMember]
        public string ExcludeFileTypes { get; set; }

        [DataMember]
        public string CustomFileTypes { get; set; }
    }
}
