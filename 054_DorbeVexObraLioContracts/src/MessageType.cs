using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    /// <summary>
    /// Types of messages which can be passed to GUI
    /// to be shown as notifications
    /// </summary>
    [DataContract]
    public enum MessageType : byte
    {
        /// <summary>
        /// Byte-backed; members travel by name, so their order may change but their names may not.
        /// </summary>
        [EnumMember]Info,
        [EnumMember]Warning,
        [EnumMember]Notify,
        [EnumMember]Error
    }
}
