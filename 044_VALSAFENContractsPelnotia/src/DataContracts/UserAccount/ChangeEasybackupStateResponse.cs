using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
	/// <summary>
	/// Represents a response for <seealso cref="ChangeEasybackupState" />
	/// </summary>
	[DataContract(Namespace = "datavault.example")]
	public class ChangeEasybackupStateResponse : IMethodResultKeeperStrict
	{
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>
		/// The result.
		/// </value>
        [DataMember]
		public MethodResult Result { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this <see cref="ChangeEasybackupStateResponse"/> is already changed.
		/// </summary>
		/// <value>
		///   <c>true</c> if already changed; otherwise, <c>false</c>.
		/// </value>
        [DataMember]
		public bool AlreadyChanged { get; set; }
	}
}
