/*
 * Asks whether a user name exists. The name is its only member, and it is optional.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "IsUserNameFoundRequest", Namespace = "filevault.example")]
    public class IsUserNameFoundRequest
    {
        [DataMember]
        public string UserName { get; set; }
    }
}
