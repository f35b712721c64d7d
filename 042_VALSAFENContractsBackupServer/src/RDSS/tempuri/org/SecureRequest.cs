/*
 * The base request carrying the user name, password and token, shaped for both
 * DataContractSerializer and XmlSerializer. For data contracts, only UserName is required.
 * XmlElement with IsNullable set to true writes a null member as a nil element instead of leaving
 * it out.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.RDSS.tempuri.org
{
    [Serializable]
    [DataContract(Namespace = "http://tempuri.org/", Name = "SecureRequest")]
    public class SecureRequest : ITokenHolder
    {
        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember(IsRequired = false)] 
        public string Password { get; set; }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember(IsRequired = true)]  
        public string UserName { get; set; }

        [System.Xml.Serialization.XmlElement(IsNullable = true)]
        [DataMember(IsRequired = false)]
        public string Token { get; set; }
    }
}
