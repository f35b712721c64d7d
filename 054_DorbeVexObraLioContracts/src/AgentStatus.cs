using System.Runtime.Serialization;
using System.ServiceModel;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Byte-backed and sent by name; returned by GetStatus and pushed through StatusChanged.
    /// </summary>
    [DataContract]
    public enum AgentStatus : byte
    {
        [EnumMember]
        Idle,               // Agent is not running or uploading anything
        [EnumMember]
        Running,            // Agent is running and is currently uploading
        [EnumMember]
        Paused,             // Agent is running but has been paused
        [EnumMember]
        Cancel,             // Agent is about to cancel
        [EnumMember]
        Queuing,            // Agent has backups waiting in its queue (040); number not known
        [EnumMember]
        QueuePaused,        // Agent's backup queue is paused (040); number not known
    }
}
