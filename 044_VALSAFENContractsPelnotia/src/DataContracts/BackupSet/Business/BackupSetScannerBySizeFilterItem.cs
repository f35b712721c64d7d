/*
 * Gives a size range for one scanner filter type and is referenced from
 * BackupSetScanner.BySizeFilterItems.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
    using System.Runtime.CompilerServices;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    [DataContract(Namespace = "vendor.example")]
    public class BackupSetScannerBySizeFilterItem
    {
        [DataMember(IsRequired = true)]
        public BackupSetScannerFilterType AppliedToFilterType { get; set; }

        /// <summary>
        /// Both bounds default to 0 when absent; the contract does not check that MinSizeBytes is
        /// at most MaxSizeBytes.
        /// </summary>
        [DataMember]
        public long MaxSizeBytes { get; set; }

        [DataMember]
        public long MinSizeBytes { get; set; }
    }
}
