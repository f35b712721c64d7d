using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represent a request for ResetPassword web method
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class ResetPasswordRequest
	{
		/// <summary>
		/// Gets or sets the activation code 
		/// </summary>
		[DataMember(IsRequired = true)]
		public string ActivationCode { get; set; }

		/// <summary>
		/// Gets or sets a new password
		/// </summary>
		[DataMember(IsRequired = true)]
		public string NewPassword { get; set; }
	}
}
