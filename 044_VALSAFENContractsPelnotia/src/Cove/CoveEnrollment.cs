/*
 * Enrollment payload serialized under the dorbevex.com namespace; the array holds extra name/value
 * pairs.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Cove
{
    [DataContract(Namespace = "dorbevex.com")]
    public class CoveEnrollment
    {
        /// <summary>
        /// The only required member: the strings and the array may be absent from the message and
        /// then stay null.
        /// </summary>
        [DataMember(IsRequired = true)]
        public bool IsAvailable { get; set; }
        [DataMember]
        public string DeviceName { get; set; }
        [DataMember]
        public string InstallationKey { get; set; }
        [DataMember]
        public string EncryptionKey { get; set; }
        [DataMember]
        public CoveEnrollmentVariable[] AdditionalVariables { get; set; }
    }
}
