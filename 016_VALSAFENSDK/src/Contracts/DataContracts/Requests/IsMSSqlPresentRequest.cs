/*
 * Carries only the caller's identity, with no other fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class IsMSSqlPresentRequest : AuthorizedRequest
    {
    }
}
