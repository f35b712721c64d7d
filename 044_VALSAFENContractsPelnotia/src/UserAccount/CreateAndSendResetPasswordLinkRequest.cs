using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represents a request for CreateAndSendResetPasswordLink web method
	/// </summary>
	[DataContract(Namespace = Common.NamespaceUri)]
	public class CreateAndSendResetPasswordLinkRequest
	{
		/// <summary>
		/// Gets or sets the user name for validation
		/// </summary>
		[DataMember(IsRequired = true)]
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets lifetime of the generated activation code (in minutes)
		/// </summary>
		[DataMember]
		public int LifeTimeMins { get; set; }

		/// <summary>
		/// Gets or sets an URL of password reset page
		/// </summary>
		/// <remarks>$ACTIVATION_CODE$ placeholder must appear in the URL string to indicate where to put the newly generated activation code</remarks>
		[DataMember(IsRequired = true)]
		public string ResetPageUrlWithPlaceholder { get; set; }
	}
}
