/*
 * Serializable byte log levels where each value's bits contain every lower level's bits, for
 * example Warn 7 covers Error 3.
 */
namespace VALSAFEN.SDK.Contracts.DataContracts.Enums
{
    using System.Runtime.Serialization;

    [DataContract]
    public enum LogLvlContract : byte
    {
        [EnumMember]
        None = 0,

        [EnumMember]
        Fatal = 1,

        [EnumMember]
        Error = 3,

        [EnumMember]
        Warn = 7,

        [EnumMember]
        Info = 15,

        [EnumMember]
        Debug = 31,

        /// <summary>
        /// Shares the value 31 with Debug.
        /// </summary>
        [EnumMember]
        Full = 31
    }
}
