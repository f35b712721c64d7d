/*
 * Unit enum read by FilterSizeContract. It is int-based and runs from Bytes = 0 to GigaBytes = 3.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    [DataContract]
    public enum SizeUnitContract
    {
        [EnumMember]
        Bytes,

        [EnumMember]
        KiloBytes,

        [EnumMember]
        MegaBytes,

        [EnumMember]
        GigaBytes,
    }
}
