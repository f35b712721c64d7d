/*
 * Credentials base for the delete requests: a required user name plus optional password and token.
 * With XmlElement IsNullable, XmlSerializer writes a null value as a nil element instead of
 * omitting it.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [Serializable]
    [DataContract(Name = "SecureRequest", Namespace = "filevault.example")]
    public class DeleteSecureRequest
    {
        [XmlElement(IsNullable = true)]
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
        [XmlElement(IsNullable = true)]
        [DataMember(IsRequired = false)]
        public string Password { get; set; }
        [XmlElement(IsNullable = true)]
        [DataMember(IsRequired = false)]
        public string Token { get; set; }
    }
}
