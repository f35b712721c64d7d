using System.Collections.Generic;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represent a result of CreateAndSendResetPasswordLink web method
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class CreateAndSendResetPasswordLinkResult
	{
		/// <summary>
		/// Gets or sets the result code
		/// </summary>
		[DataMember]
		public CreateAndSendResetPasswordLinkResultEnum ResultCode { get; set; }
	}

	/// <summary>
	/// Represents a set of extension mehods for <see cref="CreateAndSendResetPasswordLinkResultEnum"/> enum
	/// </summary>
	public static class CreateAndSendResetPasswordLinkResultEnumExtensions
	{
		#region Fields
		// Stores descriptions of enum
		private static readonly Dictionary<CreateAndSendResetPasswordLinkResultEnum, string> descriptions =
			new Dictionary<CreateAndSendResetPasswordLinkResultEnum, string>
			{
				{ CreateAndSendResetPasswordLinkResultEnum.Success, "Operation succeed." },
				{ CreateAndSendResetPasswordLinkResultEnum.InvalidInputParameters, "Invalid input parameters." },
				{ CreateAndSendResetPasswordLinkResultEnum.AccountIsUltrasafe, "Account is ultrasafe." },
				{ CreateAndSendResetPasswordLinkResultEnum.AccountIsCanceledOrExpired, "Account is canceled or expired." },
				{ CreateAndSendResetPasswordLinkResultEnum.AccountIsNotFound, "Account is not found." },
				{ CreateAndSendResetPasswordLinkResultEnum.UnexpectedError, "Unexpected error occurred during WebMethod call." }
			};
		#endregion

		#region Methods
		/// <summary>
		/// Gets human readable description of result code
		/// </summary>
		public static string Description(this CreateAndSendResetPasswordLinkResultEnum resultCode)
		{
			// Filled by TryGetValue; it is read only when the lookup succeeds.
			string description;
			// Any code missing from the table falls back to its enum name, so adding an enum
			// member without a description never throws.
			return !descriptions.TryGetValue(resultCode, out description) ? resultCode.ToString() : description;
		}
		#endregion
	}
}
