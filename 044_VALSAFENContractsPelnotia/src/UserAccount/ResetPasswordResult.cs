using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represent a result of resetting password for user
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class ResetPasswordResult
	{
		/// <summary>
		/// Gets or sets the result code
		/// </summary>
		[DataMember]
		public ResetPasswordResultEnum ResultCode { get; set; }
	}

	/// <summary>
	/// Represents a set of extension mehods for <see cref="ResetPasswordResultEnum"/> enum
	/// </summary>
	public static class ResetPasswordResultEnumExtensions
	{
		// Stores descriptions of enum
		private static readonly Dictionary<ResetPasswordResultEnum, string> descriptions =
			new Dictionary<ResetPasswordResultEnum, string>
			{
				{ ResetPasswordResultEnum.Success, "Operation succeed." },
				{ ResetPasswordResultEnum.InvalidInputParameters, "Invalid input parameters." },
				{ ResetPasswordResultEnum.AccountIsUltrasafe, "Account is ultrasafe." },
				{ ResetPasswordResultEnum.AccountIsCanceledOrExpired, "Account is canceled or expired." },
				{ ResetPasswordResultEnum.InvalidActivationCode, "Activation code is expired or provisioned already." },
				{ ResetPasswordResultEnum.UnexpectedError, "Unexpected error occurred during WebMethod call." }
			};

		/// <summary>
		/// Gets human readable description of result code
		/// </summary>
		public static string Description(this ResetPasswordResultEnum resultCode)
		{
			// Filled by TryGetValue; it is read only when the lookup succeeds.
			string description;
			// Any code missing from the table falls back to its enum name instead of throwing.
			return !descriptions.TryGetValue(resultCode, out description) ? resultCode.ToString() : description;
		}
	}
}
