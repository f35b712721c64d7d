/*
 * Status codes for entity validation, serialized by member name rather than by number.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.ClientService
{
    [DataContract(Namespace = "dorbevex.com")]
    public enum IcabEntitiesValidationResult
    {
        [EnumMember]
        Success = 0,
        [EnumMember]
        InvalidInputParameters,
        [EnumMember]
        InvalidUserNameOrPassword,
        [EnumMember]
        UnexpectedError,
    }
}
