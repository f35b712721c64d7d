/*
 * Smart scanner contract listing the directories chosen for scanning, plus five per-category
 * accumulators for images, docs, music, video and custom files.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class SmartScannerDirectoriesContract
    {
        /// <summary>
        /// The paths are plain strings here, not the wrapper objects that FilesetContract uses.
        /// </summary>
        [DataMember]
        public string[] SelectedScanDirectories { get; set; }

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
