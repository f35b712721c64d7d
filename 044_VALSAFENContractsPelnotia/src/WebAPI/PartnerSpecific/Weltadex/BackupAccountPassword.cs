/*
 * Requests a backup account's password on behalf of an application user, who is identified by name
 * and password. The result returns a result code, the password and any exception message.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.WebAPI.PartnerSpecific.Weltadex
{
    [DataContract]
    public class BackupAccountPasswordRequest
    {
        [DataMember]
        public string ApplicationUserName { get; set; }

        [DataMember]
        public string ApplicationUserPassword { get; set; }

        [DataMember]
        public string BackupAccountUserName { get; set; }
    }

    [DataContract]
    public class BackupAccountPasswordResult
    {
        [DataMember]
        public BackupAccountPasswordResultCode ResultCode { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ExceptionMessage { get; set; }
    }
}
