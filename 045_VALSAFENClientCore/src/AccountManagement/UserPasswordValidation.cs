/*
 * Rejects a password that contains the login, the phone number, a first-name word or an email
 * part, comparing case-insensitively. The first rule broken throws
 * PasswordComplexValidationException with that rule's resource message. Checks run in that order,
 * so a password that breaks several rules reports the login rule.
 */
using System;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public static class UserPasswordValidation
    {
        public static void ValidatePassword(PasswordValidationData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            var password = data.Password;
            var phoneNumber = data.PhoneNumber;
            var firstName = data.FirstName;
            var login = data.Login;
            var email = data.Email;

            // With no password set there is nothing to check, so the method returns without error.
            if (!password.IsSet())
            {
                return;
            }

            if (password.Contains(login, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new PasswordComplexValidationException(Resources.PasswordComplexValidationUserName);
            }

            // Strips spaces, dashes and plus signs: "+12 345-678" becomes "12345678", which is
            // then searched for in the password.
            phoneNumber = phoneNumber?.Trim().Replace("-", "").Replace(" ", "").Replace("+", "").Trim();
            if (phoneNumber.IsSet() && password.Contains(phoneNumber, StringComparison.InvariantCultureIgnoreCase))
            {
                throw new PasswordComplexValidationException(Resources.PasswordComplexValidationPhone);
            }

            // Each space-separated word of the first name is checked, but only words of four or
            // more characters; for "Al Mariana" only "Mariana" counts.
            var firstNameParts = (firstName?.Trim() ?? "").Split(" ");
            foreach (var firstNamePart in firstNameParts)
            {
                if (firstNamePart.Length >= 4 && password.Contains(firstNamePart, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new PasswordComplexValidationException(Resources.PasswordComplexValidationFullName);
                }
            }

            var emailParts = (email?.Trim() ?? "").Split("@");
            foreach (var emailPart in emailParts)
            {
                if (emailPart.Length >= 4 && password.Contains(emailPart, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new PasswordComplexValidationException(Resources.PasswordComplexValidationEmail);
                }
            }
        }

        public class PasswordValidationData
        {
            public string Password { get; set; }
            public string PhoneNumber { get; set; }
            public string FirstName { get; set; }
            public string Login { get; set; }
            public string Email { get; set; }
        }
    }
}
