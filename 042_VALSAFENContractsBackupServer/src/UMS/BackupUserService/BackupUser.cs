/*
 * User-service contract holding one required user name and nothing else.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "BackupUser", Namespace = "filevault.example")]
    public class BackupUser
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
    }
}
