/*
 * Request to change an account's security type. It carries the SecureRequest user name, password
 * and token, plus the new type, which must always be sent.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.Contracts.BackupServer.FMS.ClientBackupService;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [DataContract(Name = "ChangeAccountSecurityTypeRequest", Namespace = "filevault.example")]
    public class ChangeAccountSecurityTypeRequest : SecureRequest
    {
        [DataMember(IsRequired = true)]
        public AccountSecurityType AccountSecurityType { get; set; }
    }
}
