/*
 * Carries only the inherited identity, with no filter or paging fields.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class GetJobSessionsRequest : AuthorizedRequest
    {
    }
}
