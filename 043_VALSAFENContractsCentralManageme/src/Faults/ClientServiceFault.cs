/*
 * Data contract with no members, so only its type carries information.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.Faults
{
    [DataContract]
    public class ClientServiceFault {}
}
