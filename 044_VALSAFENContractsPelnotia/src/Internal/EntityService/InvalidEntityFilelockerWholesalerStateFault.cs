/*
 * Memberless data contract; only its type carries information.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class InvalidEntityFilelockerWholesalerStateFault
    {
    }
}
