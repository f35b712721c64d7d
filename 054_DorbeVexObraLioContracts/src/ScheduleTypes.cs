using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DataContract]
    public enum ScheduleTypes
    {
        /// <summary>
        /// First member, value 0, so it is what an absent field reads as.
        /// </summary>
        [EnumMember]
        None,
        [EnumMember]
        Full,
        [EnumMember]
        Incremental,
        // Kinds the client core uses that have no name above; their numbers are not known, so
        // they follow on.
        [EnumMember]
        Forced,
        [EnumMember]
        OnlineBackup,
        [EnumMember]
        OldBackup,
        [EnumMember]
        OldSchedulerTask,
    }
}
