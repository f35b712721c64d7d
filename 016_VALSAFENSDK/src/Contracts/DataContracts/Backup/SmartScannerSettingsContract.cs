/*
 * Smart scanner settings contract: two booleans, ScanAll and DoNotScan, plus the same five
 * category accumulators as SmartScannerDirectoriesContract, but without a directory list.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class SmartScannerSettingsContract
    {
        /// <summary>
        /// Both booleans stay false when they are absent from the payload.
        /// </summary>
        [DataMember]
        public bool ScanAll { get; set; }

        [DataMember]
        public bool DoNotScan { get; set; }

        [DataMember]
        public SmartScannerAccumulatorContract Images { get; set; }

        [DataMember]
        public SmartScannerAccumulatorContract Docs { get; set; }

        [DataMember]
        public SmartScannerAccumulatorContract Music { get; set; }

        [DataMember]
        public SmartScannerAccumulatorContract Video { get; set; }

        [DataMember]
        public SmartScannerAccumulatorContract Custom { get; set; }
    }
}
