using System;
using System.Runtime.Serialization;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// Sign-in refused. AccountStatus is Active unless the refusal is for the account's status
    /// (BadStatus), which then also carries the credentials that were refused.
    /// </summary>
    [Serializable]
    public class AuthException : VALSAFENException
    {
        public AuthException(string message) : base(message) { }
        public AuthException(string message, Exception inner) : base(message, inner) { }
        protected AuthException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public UserAccountStatus AccountStatus { get; private set; }
        public Credentials Credentials { get; private set; }

        public static AuthException AuthFailed(string login, string reason, string serverSideErrorMessage)
        {
            if (!string.IsNullOrEmpty(serverSideErrorMessage))
                reason = $"{reason} ({serverSideErrorMessage})";
            return new AuthException(string.Format(Resources.AuthException_AuthFailed_Failed_to_authenticate__0___Reason____1_, login, reason));
        }

        public static AuthException BadStatus(Credentials credentials, UserAccountStatus status)
        {
            return new AuthException(string.Format(Resources.AuthException_BadStatus_Your_Account_is__0___Please_contact_support_for_more_information_, GetStatusString(status)))
            {
                AccountStatus = status,
                Credentials = credentials
            };
        }

        private static string GetStatusString(UserAccountStatus status)
        {
            switch (status)
            {
                case UserAccountStatus.Active:
                    return Resources.AuthException_GetStatusString_Active;
                case UserAccountStatus.Cancelled:
                    return Resources.AuthException_GetStatusString_Cancelled;
                case UserAccountStatus.Expired:
                    return Resources.AuthException_GetStatusString_Expired;
                case UserAccountStatus.Inactive:
                    return Resources.AuthException_GetStatusString_Inactive;
                case UserAccountStatus.Locked:
                    return Resources.AuthException_GetStatusString_Locked;
                case UserAccountStatus.Suspended:
                    return Resources.AuthException_GetStatusString_Suspended;
                default:
                    return status.ToString();
            }
        }
    }
}
