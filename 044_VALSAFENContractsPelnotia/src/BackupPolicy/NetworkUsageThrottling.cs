/*
 * Daily cap settings: an on/off switch and a limit counted in megabytes as a long.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract]
    public class NetworkUsageThrottling
    {
        [DataMember]
        public bool Enabled { get; set; }

        [DataMember]
        public long DaylyLimitMb { get; set; }
    }
}
