using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Used by FileStarted and the FileStatus callback; FileState.Status is a separate string.
    /// </summary>
    [DataContract]
    public enum FileStatus : byte
    {
        [EnumMember]
        None,
        [EnumMember]
        Uploading,
        [EnumMember]
        Delta,
        [EnumMember]
        Cache,
        [EnumMember]
        Fail,
        [EnumMember]
        Success,
        [EnumMember]
        Accessing,
        [EnumMember]
        PrepareBackup,
        [EnumMember]
        ProcessCompleted,
        // States the client core reports that have no name above; the agent's numbers for them
        // are not known, so they follow on.
        [EnumMember]
        Preparing,
        [EnumMember]
        Prepared,
        [EnumMember]
        Creating,
        [EnumMember]
        Updating,
        [EnumMember]
        Uploaded,
        [EnumMember]
        Downloaded,
        [EnumMember]
        Finishing,
        [EnumMember]
        Cancelled,
        [EnumMember]
        WaitingForNetwork,
        [EnumMember]
        InProgress,
        [EnumMember]
        Compressing,
        [EnumMember]
        Reconnecting,
    }
}
