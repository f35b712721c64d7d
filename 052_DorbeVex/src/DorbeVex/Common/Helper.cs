using VALSAFEN.SharedEverywhere;

namespace DorbeVex.Common
{
	/// <summary>
	/// Helpers of the older client that the upgrade scripts still call.
	/// </summary>
	public static class Helper
	{
		/// <summary>
		/// Decrypts a password stored by the client; stored passwords are StringEncryption-encrypted
		/// with the default pass phrase (see UpgradeScriptTo_4_9).
		/// </summary>
		public static string Decrypt(string value)
		{
			return StringEncryption.Decrypt(value, null);
		}
	}
}
