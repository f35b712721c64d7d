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
    }
}
