/*
 * Offers the same three choices as SsoConfigurationType, numbered differently: MetadataUrl is 0
 * here, but Manual is 0 there.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Sso
{
    [DataContract]
    public enum ConfigureSsoType
    {
        [EnumMember]
        MetadataUrl = 0,

        [EnumMember]
        MetadataFile,

        [EnumMember]
        Manually,
    }
}
