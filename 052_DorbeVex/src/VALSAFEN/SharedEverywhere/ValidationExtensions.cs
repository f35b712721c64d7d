using System.Text.RegularExpressions;

namespace VALSAFEN.SharedEverywhere
{
	/// <summary>
	/// The sign-in and sign-up field rules (039, 066, 010/026).
	/// </summary>
	public static class ValidationExtensions
	{
		/// <summary>
		/// A login or email: 5 to 50 characters, letters, digits or the signs an email address holds.
		/// </summary>
		public static bool IsUsername(this string value)
		{
			return value != null && Regex.IsMatch(value, @"^[A-Za-z0-9@._+\-]{5,50}$");
		}

		/// <summary>
		/// name@domain.tld; a domain without a dot does not pass.
		/// </summary>
		public static bool IsEmail(this string value)
		{
			return value != null && Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s.]+$");
		}
	}
}
