/*
 * Describes one message to show: its id and URL, window width and height as floats, an optional
 * show time, a check frequency in hours, and a byte array of request parameters.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ClientMessaging
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetMessageResult
    {
        [DataMember(IsRequired = true)]
        public int MessageId { get; set; }

        [DataMember(IsRequired = true)]
        public string MessageUrl { get; set; }

        [DataMember(IsRequired = true)]
        public float WindowWidth { get; set; }

        [DataMember(IsRequired = true)]
        public float WindowHeight { get; set; }

        [DataMember]
        public DateTime? ShowTime { get; set; }

        [DataMember(IsRequired = true)]
        public int CheckFrequencyInHours { get; set; }

        /// <summary>
        /// The data contract serializer writes a byte array as base64 text.
        /// </summary>
        [DataMember]
        public byte[] RequestParameters { get; set; }
    }
}
