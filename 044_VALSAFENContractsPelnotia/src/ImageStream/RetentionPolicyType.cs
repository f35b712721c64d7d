using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ImageStream
{
	/// <summary>
	/// Unknown is first and so equals zero, the value an unset policy takes.
	/// </summary>
	[DataContract(Namespace = "dorbevex.com")]
	public enum RetentionPolicyType
	{
        [EnumMember]
        Unknown,

		/// <summary>
		/// replicate retention duration specified in a user's backup setting
		/// </summary>
		[EnumMember]
		Replicate,

		/// <summary>
		/// force to never remove from data center
		/// </summary>
		[EnumMember]
		ForeverSave,

		/// <summary>
		/// given attribute (date) to identify which file to save in data center
		/// </summary>
		[EnumMember]
		Archive,

		/// <summary>
		/// respect the history limit
		/// </summary>
		[EnumMember]
		TimeLimited,

		/// <summary>
		/// decide based on whether user subscribe cloud retention service
		/// </summary>
		[EnumMember]
		CloudRetention
	}
}
