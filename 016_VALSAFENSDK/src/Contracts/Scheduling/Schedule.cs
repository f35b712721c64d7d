/*
 * Schedule contract that pairs a Trigger with the Windows credentials the backup runs as.
 */
using System.Runtime.Serialization;
using VALSAFEN.SDK.Contracts.DataContracts;

namespace VALSAFEN.SDK.Contracts.Scheduling
{
    [DataContract]
    public class Schedule
    {
        [DataMember]
        public Trigger Trigger { get; set; }

        [DataMember]
        public WindowsCredentialsContract BackupAs { get; set; }
    }
}
