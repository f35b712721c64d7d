/*
 * Outcome of account creation: a MethodResult, a status flag, error details and a user id, which
 * reads 0 if it is not sent.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "CreateAccountResult", Namespace = "filevault.example")]
    public class CreateAccountResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }
        [DataMember]
        public bool Status { get; set; }
        [DataMember]
        public string ErrorDetails { get; set; }
        [DataMember]
        public int UserID { get; set; }
    }
}
