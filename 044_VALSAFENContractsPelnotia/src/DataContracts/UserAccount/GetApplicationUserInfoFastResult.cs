using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.ApplicationUser;
using VALSAFEN.Contracts.Shared;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.UserAccount
{
	/// <summary>
	/// Represents result of the MethodBC.GetApplicationUserInfoFast method call
	/// </summary>
	[DataContract]
	public class GetApplicationUserInfoFastResult :IMethodResultKeeperStrict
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
		/// Gets or sets the application user.
		/// </summary>
		/// <value>
		/// The application user.
		/// </value>
		[DataMember]
		public ApplicationUser.ApplicationUser ApplicationUser { get; set; }
	}
}
