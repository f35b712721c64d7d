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
    }
}
