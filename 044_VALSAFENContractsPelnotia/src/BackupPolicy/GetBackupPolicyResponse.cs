/*
 * Reply carrying an account's backup policy, a result code and, optionally, an array of policy
 * descriptions from the Policy namespace; NewPolicies stays null when the element is missing.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.Policy;

namespace VALSAFEN.Contracts.Pelnotia.BackupPolicy
{
    [DataContract(Namespace = "dorbevex.com")]
    public class GetBackupPolicyResponse
    {
        [DataMember]
        public AccountBackupPolicyInfo AccountBackupPolicyInfo { get; set; }

        [DataMember]
        public GetBackupPolicyResult ResultCode { get; set; }

        [DataMember(IsRequired = false)]
        public PolicyInfo[] NewPolicies { get; set; }
    }
}
