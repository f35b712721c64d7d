/*
 * Returns user details as a DataSet, which carries its own schema, so the columns are not fixed by
 * this contract.
 */
using System.Data;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.BackupServer.UMS.BackupUserService
{
    [DataContract(Name = "GetUserDetailsResult", Namespace = "filevault.example")]
    public class GetUserDetailsResult : IMethodResultKeeperStrict
    {
        [DataMember]
        public MethodResult Result { get; set; }

        [DataMember]
        public DataSet UserDetails { get; set; }
    }
}
