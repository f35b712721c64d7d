/*
 * Holds the login, password and auth token of an executor, and travels nested inside
 * CredentialsContract as its Executor member.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class ExecutorCredentialsContract
    {
        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string AuthToken { get; set; }
    }
}
