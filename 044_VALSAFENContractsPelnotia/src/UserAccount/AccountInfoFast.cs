using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represent the small, fast and easy to retrieve/cache part of <see cref="AccountInfo"/>
	/// </summary>
	[Serializable]
	[DataContract]
	public class AccountInfoFast
	{
		/// <summary>
		/// Gets or sets the name of the user
		/// </summary>
		[DataMember]
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the user's entity ID
		/// </summary>
		[DataMember]
		public int EntityID { get; set; }

		/// <summary>
		/// Gets or sets the user account status
		/// </summary>
		[DataMember]
		public UserAccountStatus AccountStatus { get; set; }
	}
}
