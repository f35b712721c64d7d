/*
 * Asks for one user's details by name. The name is optional on the wire.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "GetUserDetailsRequest", Namespace = "filevault.example")]
    public class GetUserDetailsRequest
    {
        [DataMember]
        public string UserName { get; set; }
    }
}
