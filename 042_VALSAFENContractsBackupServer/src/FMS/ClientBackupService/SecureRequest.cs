/*
 * Credentials base for the process, audit-log, re-upload and security-type requests: a required
 * user name plus optional password and token. It uses its own XML namespace, apart from the other
 * contracts here.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [Serializable]
    [DataContract(Name = "SecureRequest", Namespace = "http://www.datakeep.example/protect/")]
    public class SecureRequest : ITokenHolder
    {
        /// <summary>
        /// IsRequired demands the element, not a value, so a nil user name still deserializes.
        /// </summary>
        [DataMember(IsRequired = true)]
        [XmlElement(IsNullable = true)]
        public string UserName { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement(IsNullable = true)]
        public string Password { get; set; }

        [DataMember(IsRequired = false)]
        [XmlElement(IsNullable = true)]
        public string Token { get; set; }
    }
}
