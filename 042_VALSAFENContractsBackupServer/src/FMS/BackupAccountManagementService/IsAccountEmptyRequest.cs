/*
 * Asks whether an account holds no data, naming only the user, with no password, token or
 * credentials.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [DataContract(Name = "IsAccountEmptyRequest", Namespace = "filevault.example")]
    public class IsAccountEmptyRequest
    {
        [DataMember(IsRequired = true)]
        public string UserName { get; set; }
    }
}
