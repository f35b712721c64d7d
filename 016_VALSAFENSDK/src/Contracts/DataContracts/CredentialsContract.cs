/*
 * Sign-in credentials made of a login, a password, a server token and a nested executor credential
 * set.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    [DataContract]
    public class CredentialsContract
    {
        /// <summary>
        /// This member is required and is not emitted at its default value, so serializing a null
        /// Login throws SerializationException.
        /// </summary>
        [DataMember(IsRequired = true, EmitDefaultValue = false)]
        public string Login { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public string ServerAuthToken { get; set; }

        [DataMember]
        public ExecutorCredentialsContract Executor { get; set; }
    }
}
