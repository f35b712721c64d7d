/*
 * Carries only the inherited identity, unlike the account-named schedule requests.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class SchedulesLoadRequest : AuthorizedRequest
    {
    }
}
