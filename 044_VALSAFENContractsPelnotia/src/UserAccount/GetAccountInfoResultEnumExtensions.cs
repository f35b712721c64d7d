/*
 * Turns account-info result codes into localized text held in a static dictionary. The static
 * constructor creates the lock and the dictionary, then fills the dictionary once. SetResources
 * can be called again later to rebuild the text under the same lock. Description reads the
 * dictionary without taking the lock and falls back to the enum name for any code that has no
 * entry.
 */
using System.Collections.Generic;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
    /// <summary>
    /// Extension methods for GetAccountInfoResultEnum enumerator
    /// </summary>
    public static class GetAccountInfoResultEnumExtensions
    {
        private static readonly Dictionary<GetAccountInfoResultEnum, string> _descriptions;
        private static readonly object _syncRoot;

        static GetAccountInfoResultEnumExtensions()
        {
            // The lock object must exist before SetResources runs, because SetResources locks on
            // it straight away.
            _syncRoot = new object();
            _descriptions = new Dictionary<GetAccountInfoResultEnum, string>();
            SetResources();
        }

        /// <summary>
        /// Sets the resources.
        /// </summary>
        public static void SetResources()
        {
            lock (_syncRoot)
            {
                // Clearing first lets a repeated call refill the table without Add throwing on
                // duplicate keys.
                _descriptions.Clear();
                _descriptions.Add(GetAccountInfoResultEnum.Success, Strings.GetAccountInfoResultEnumExtensions_GetAccountInfoResultEnumExtensions_Operation_succeed_);
                _descriptions.Add(GetAccountInfoResultEnum.UnexpectedError, Strings.GetAccountInfoResultEnumExtensions_GetAccountInfoResultEnumExtensions_Unexpected_error_occurred_during_WebMethod_call_);
                _descriptions.Add(GetAccountInfoResultEnum.InvalidInputParameters, Strings.GetAccountInfoResultEnumExtensions_GetAccountInfoResultEnumExtensions_Username_or_Password_did_not_pass_validation_rules__Please_try_again_);
                _descriptions.Add(GetAccountInfoResultEnum.InvalidUserNameOrPassword, Strings.GetAccountInfoResultEnumExtensions_GetAccountInfoResultEnumExtensions_The_user_with_specified_name_and_password_was_not_found_);
                _descriptions.Add(GetAccountInfoResultEnum.CantLoginWithThisUserName, Strings.GetAccountInfoResultEnumExtensions_GetAccountInfoResultEnumExtensions_You_can_t_login_with_given_username_);
                _descriptions.Add(GetAccountInfoResultEnum.AccountIsLockedBySecurityReason, Strings.AccountIsInLockedState);
            }
        }

        /// <summary>
        /// Returns human-readable description of specified result code.
        /// </summary>
        /// <param name="resultCode">The result code.</param>
        /// <returns></returns>
        public static string Description(this GetAccountInfoResultEnum resultCode)
        {
            string description;
            if (!_descriptions.TryGetValue(resultCode, out description))
            {
                // A code with no text, meaning any value not added in SetResources, comes back as
                // its enum member name.
                return resultCode.ToString();
            }
            return description;
        }
    }
}
