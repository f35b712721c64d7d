/*
 * Reply to a security-type change, carrying only a MethodResult. The member is optional, so an
 * absent element leaves Result null.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.FMS.BackupAccountManagementService
{
    [DataContract(Name = "ChangeAccountSecurityTypeResult", Namespace = "filevault.example")]
    public class ChangeAccountSecurityTypeResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
    }
}
