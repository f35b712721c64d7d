using System.Runtime.Serialization;
using VALSAFEN.Contracts.Shared;
#pragma warning disable 1591

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
	/// <summary>
	/// Represents result of the <seealso cref="ResolveUpdateChannel"/> method.
	/// </summary>
	[DataContract(Namespace = "datavault.example")]
	public class ResolveUpdateChannelUrlResult : ResponseBase, IMethodResultKeeperStrict
	{
		/// <summary>
		/// Url
		/// </summary>
		[DataMember]
		public string Url { get; set; }

		/// <summary>
		/// TimeIntervalMins
		/// </summary>
		[DataMember]
		public int TimeIntervalMins { get; set; }
	}
}
