/*
 * Settings for one scanner category: an Enabled switch, a Name, an extension filter and a size
 * filter. The smart scanner settings and directories contracts each hold one of these per
 * category.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class SmartScannerAccumulatorContract
    {
        [DataMember]
        public FilterExtensionContract FilterFileExtensions { get; set; }

        [DataMember]
        public FilterSizeContract FilterFileSize { get; set; }

        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
