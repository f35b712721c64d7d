/*
 * Asks for an account to be created for a user name on a given metadata server. Neither member is
 * marked required.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "CreateAccountRequest", Namespace = "filevault.example")]
    public class CreateAccountRequest
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public BackupMetadataServer DbServer { get; set; }
    }
}
