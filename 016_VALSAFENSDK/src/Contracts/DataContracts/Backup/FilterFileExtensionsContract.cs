/*
 * Extension-filter data contract: a FilterAll switch plus five FilterExtensionContract groups, for
 * images, documents, music, video and custom extensions. Each group is its own object, which may
 * be null, and serializes separately from the switch.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilterFileExtensionsContract
    {
        [DataMember]
        public bool FilterAll { get; set; }

        [DataMember]
        public FilterExtensionContract FilterImages { get; set; }

        [DataMember]
        public FilterExtensionContract FilterDocs { get; set; }

        [DataMember]
        public FilterExtensionContract FilterMusic { get; set; }

        [DataMember]
        public FilterExtensionContract FilterVideo { get; set; }

        [DataMember]
        public FilterExtensionContract FilterCustom { get; set; }
    }
}
