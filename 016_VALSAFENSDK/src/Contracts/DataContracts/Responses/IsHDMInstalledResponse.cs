/*
 * Response that reports its check as an HDMInstalledResults enum value rather than as a boolean.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Responses
{
    [DataContract]
    public class IsHDMInstalledResponse
    {
        [DataMember]
        public HDMInstalledResults Result { get; set; }
    }
}
