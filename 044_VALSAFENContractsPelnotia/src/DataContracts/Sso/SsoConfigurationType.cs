/*
 * Manual is zero and so is the default, while ConfigureSsoType puts MetadataUrl first.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Sso
{
    public enum SsoConfigurationType
    {
        [EnumMember]
        Manual = 0,

        [EnumMember]
        MetadataUrl,

        [EnumMember]
        MetadataFile,
    }
}
