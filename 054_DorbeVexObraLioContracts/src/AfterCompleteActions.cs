/*
 * Lists what the monitor can ask the agent to do once a backup ends, as returned by
 * IAgentMonitor.BackupSessionCompleted.
 */
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public enum AfterCompleteActions
    {
        [EnumMember]
        None,
        [EnumMember]
        SoftReboot,
        [EnumMember]
        SoftStop,
        [EnumMember]
        SoftRebootRepeatLastBackup,
        [EnumMember]
        SoftStopRepeatLastBackup,
    }
}
