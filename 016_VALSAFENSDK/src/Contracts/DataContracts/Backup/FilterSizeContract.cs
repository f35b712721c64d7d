/*
 * Size threshold as a data contract: a long count read together with a SizeUnitContract, for
 * example Size 5 with Unit MegaBytes.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;

namespace VALSAFEN.SDK.Contracts.DataContracts.Backup
{
    [DataContract]
    public class FilterSizeContract
    {
        [DataMember]
        public long Size { get; set; }

        [DataMember]
        public SizeUnitContract Unit { get; set; }
    }
}
