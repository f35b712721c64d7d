/*
 * Answers that request with a plain array of usernames whose events are due for purging.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class MonitoredUsersEventsToPurgeResponse
    {
        [DataMember]
        public string[] Usernames { get; set; }
    }
}
