/*
 * Rejects passwords that contain the user's personal data, throwing
 * PasswordComplexValidationException with a distinct message resource for each kind. The checks
 * run in order: login, phone number, name parts, then email parts. The first match throws. When
 * IsSet reports the password unset, the method returns without checking anything.
 */
using System;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Validation
{
    public static class UserPasswordValidation
    {
        public static void ValidatePassword(PasswordValidationData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            string password = data.Password;
            string phonenumber = data.PhoneNumber;
            string firstName = data.FirstName;
            string login = data.Login;
            string email = data.Email;

            if (!password.IsSet())
            {
                return;
            }

            // Matching is a substring search that ignores case under the invariant culture.
            if (password.Contains(login, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new PasswordComplexValidationException(Resources.PasswordComplexValidationUserName);
            }

            // Separators are stripped so digit runs match: "+1 555-0100" becomes "15550100".
            phonenumber = phonenumber?.Trim().Replace("-", "").Replace(" ", "").Replace("+", "").Trim();

            if (phonenumber.IsSet() && password.Contains(phonenumber, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new PasswordComplexValidationException(Resources.PasswordComplexValidationPhone);
            }

            // only name parts of at least 4 characters are checked
            var splittedFullname = (firstName?.Trim() ?? "").Split(new[] { " " });

            // Splitting on single spaces turns double spaces into empty parts, which the length
            // check skips.
            foreach (string splittedName in splittedFullname)
            {
                if (splittedName.Length < 4) continue;
                if (password.Contains(splittedName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new PasswordComplexValidationException(Resources.PasswordComplexValidationFullName);
                }
            }

            var splittedEmail = (email?.Trim() ?? "").Split(new[] { "@" });

            foreach (string emailSplitAdress in splittedEmail)
            {
                if (emailSplitAdress.Length < 4) continue;
                {
                    if (password.Contains(emailSplitAdress, StringComparison.InvariantCultureIgnoreCase))
                    {
                        throw new PasswordComplexValidationException(Resources.PasswordComplexValidationEmail);
                    }
                }
            }
        }

        #region Nested types

        /// <summary>
        /// A plain holder whose properties may all be null. Only Password and Login are used
        /// without a null guard.
        /// </summary>
        public class PasswordValidationData
        {
            public String Password { get; set; }

            public String PhoneNumber { get; set; }

            public String FirstName { get; set; }

            public String Login { get; set; }

            public string Email { get; set; }
        }
        #endregion
    }
}
