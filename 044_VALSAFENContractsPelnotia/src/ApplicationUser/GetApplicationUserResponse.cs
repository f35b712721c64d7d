/*
 * Reply to a user lookup: the user record, a result code, an authentication token with its
 * lifetime in ticks, whether a PIN is needed, the multi-factor state and a server error text.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;

namespace VALSAFEN.Contracts.Pelnotia.ApplicationUser
{
    [DataContract]
    public class GetApplicationUserResponse
    {
        [DataMember]
        public ApplicationUser ApplicationUser { get; set; }

        [DataMember]
        public GetApplicationUserResponseResult Result { get; set; }

        [DataMember]
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Sent as a plain long; TimeSpan.FromTicks turns it back into a duration, where one hour
        /// is 36,000,000,000 ticks.
        /// </summary>
        [DataMember]
        public long AuthenticationTokenValidForTicks { get; set; }

        [DataMember]
        public bool NeedPin { get; set; }

        /// <summary>
        /// A reply without this element leaves the enum at its zero value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public MfaAuthStateEnum MfaResult { get; set; }

        [DataMember]
        public string ServerSideErrorMessage { get; set; }
    }
}
