using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Auth
{
    /// <summary>
    /// Describes all possible token states.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "datavault.example")]
    public class AuthenticationTokenInfo : IHasExpiredDate
    {
        /// <summary>
        /// Opaque token string; its validity is judged by ExpiresAt and TokenAuthInfo, never by
        /// this text.
        /// </summary>
        [DataMember(IsRequired = false)]
        public string Token { get; set; }

        /// <summary>
        /// Compared with DateTime.Now, so it is read as local time; a UTC value would shift
        /// validity by the zone offset.
        /// </summary>
        [DataMember(IsRequired = false)]
        public DateTime ExpiresAt { get; set; }

        /// <summary>
        /// Gets or sets the token authentication info.
        /// </summary>
        /// <value>
        /// The token authentication info.
        /// </value>
        [DataMember(IsRequired = false)]
        public TokenAuthInfo TokenAuthInfo { get; set; }

        /// <summary>
        /// Determines whether this instance is valid].
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        /// </returns>
        public bool IsValid()
        {
            // Valid only while unexpired and every nested part down to TokenUserExtraData is
            // present; a default-built TokenAuthInfo still fails because TokenUserExtraData starts
            // null.
            return ExpiresAt > DateTime.Now
                   && TokenAuthInfo != null
                   && TokenAuthInfo.User != null
                   && TokenAuthInfo.InputData != null
                   && TokenAuthInfo.ConfigData != null
                   && TokenAuthInfo.ConfigData.ConfigDataForMfa != null
                   && TokenAuthInfo.ConfigData.ConfigDataForMfa.TokenUserExtraData != null;
        }


        /// <summary>
        /// Determines whether this instance is valid for reuse].
        /// </summary>
        /// <returns>
        /// <c>true</c> if this instance is valid for reuse; otherwise, <c>false</c>.
        /// </returns>
        [Obsolete("Use AuthenticationTokenManager.IsValidForReuse")]
        public bool IsValidForReuse()
        {
            // Allows one extra minute past expiry, so a token that expired 30 seconds ago still
            // counts as reusable.
            return ExpiresAt.AddMinutes(1) > DateTime.Now;
        }

        /// <summary>
        /// Valids for ticks.
        /// </summary>
        /// <returns></returns>
        public long ValidForTicks()
        {
            // Remaining lifetime in ticks, clamped at zero; an expired token gives 0, never a
            // negative value.
            var ticks = (ExpiresAt - DateTime.Now).Ticks;
            return ticks > 0 ? ticks : 0;
        }
    }
}
