using System.Linq;

namespace VALSAFEN.SharedEverywhere
{
    /// <summary>
    /// The input rules of the sign-in, sign-up and PIN screens (039 view models, 066 SignInStep,
    /// 057) beside IsUsername/IsEmail (052 ValidationExtensions). Each rule is the one its
    /// validation hint states; null fails.
    /// </summary>
    public static class StringValidationExtensions
    {
        /// <summary>
        /// A sign-in password: any non-empty text (the server checks it).
        /// </summary>
        public static bool IsPassword(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// A new password: length from 6 to 20, any characters except spaces (the server's rule,
        /// 032 ResultCodeExtensions).
        /// </summary>
        public static bool IsStrongPassword(this string value)
        {
            return value != null && value.Length >= 6 && value.Length <= 20 && !value.Any(char.IsWhiteSpace);
        }

        /// <summary>
        /// Full name: length from 2 to 30, beginning with a letter; letters, spaces, periods and
        /// hyphens.
        /// </summary>
        public static bool IsFullName(this string value)
        {
            return value != null && value.Length >= 2 && value.Length <= 30 && char.IsLetter(value[0])
                && value.All(c => char.IsLetter(c) || c == ' ' || c == '.' || c == '-');
        }

        /// <summary>
        /// Phone number: length from 7 to 20; digits or + - ( ) . and spaces.
        /// </summary>
        public static bool IsPhoneNumber(this string value)
        {
            return value != null && value.Length >= 7 && value.Length <= 20
                && value.All(c => char.IsDigit(c) || "+-(). ".IndexOf(c) >= 0);
        }

        /// <summary>
        /// A secret answer (066 SignInStep's sign-up): any text that is not blank.
        /// </summary>
        public static bool IsSecretAnswer(this string value)
        {
            return !string.IsNullOrWhiteSpace(value);
        }

        /// <summary>
        /// An MFA or authenticator code: exactly 6 digits.
        /// </summary>
        public static bool IsMfaPin(this string value)
        {
            return value != null && value.Length == 6 && value.All(char.IsDigit);
        }
    }
}
