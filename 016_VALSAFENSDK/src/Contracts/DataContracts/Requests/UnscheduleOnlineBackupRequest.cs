/*
 * Adds nothing to the request that carries a required account name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts.Requests
{
    [DataContract]
    public class UnscheduleOnlineBackupRequest : ScheduleWithAccountNameRequest
    {
    }
}
