using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.ClientApplication;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
	/// <summary>
	/// Represents input for <seealso cref="ResolveUpdateChannel"/> method.
	/// </summary>
	[DataContract(Namespace = "datavault.example")]
	public class ResolveUpdateChannelRequest
	{
		/// <summary>
		/// ClientInfo
		/// </summary>
		[DataMember]
		public ClientInfo ClientInfo { get; set; }
	}
}
