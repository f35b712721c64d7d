/*
 * Windows account credentials in which both members are required and never emitted at their
 * default, so a null value makes serialization fail.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class WindowsCredentialsContract
    {
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public string DomainAndLogin { get; set; }

        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public string Password { get; set; }
    }
}
