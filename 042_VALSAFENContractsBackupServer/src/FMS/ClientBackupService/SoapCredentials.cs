/*
 * User name and password pair for the SoapCredentials-based requests. Both are required and, under
 * XmlSerializer, written as nil elements when null.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService
{
    [Serializable]
    [DataContract(Name = "SoapCredentials", Namespace = "filevault.example")]
    public class SoapCredentials
    {
        [XmlElement(IsNullable = true)]
        [DataMember(IsRequired = true)]
        public string Password { get; set; }

        [XmlElement(IsNullable = true)]
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
    }
}
