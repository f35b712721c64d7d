/*
 * Carries no members, so this request takes no parameters.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetCaIntegratorsRequest
    {
    }
}
