/*
 * Login, password and token of the account acting for a Credentials owner. The copy constructor
 * takes those three fields and leaves each null when its argument is null.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace DorbeVex.ObraLio.Contracts
{
    [DebuggerDisplay("{Login}")]
    [DataContract]
    public class ExecutorCredentials
    {
        public ExecutorCredentials()
        {
        }

        public ExecutorCredentials(Credentials credentials)
        {
            this.Login = credentials?.Login;
            this.Password = credentials?.Password;
            this.AuthToken = credentials?.AuthToken;
        }

        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string AuthToken { get; set; }
    }
}
