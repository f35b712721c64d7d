/*
 * Adds nothing to the account-name request; two load requests derive from it.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class ScheduleLoadRequest : ScheduleWithAccountNameRequest
    {
    }
}
