using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
	/// <summary>
	/// Represents an incoming client update event from a client, containing details such as account name,
	/// system name, and event type, used for tracking client update events within the MMS.
	/// </summary>
	[DataContract]
	public class IncomingClientUpdateEvent
	{
		[DataMember]
		public string AccountName { get; set; }

		[DataMember]
		public string SystemName { get; set; }

		/// <summary>
		/// The client installation the event comes from.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string SystemId { get; set; }

		[DataMember]
		public ClientUpdateEventType ClientUpdateEventType { get; set; }

		/// <summary>
		/// Required by the contract, so a message without ClientDate fails deserialization.
		/// </summary>
		[DataMember]
		public DateTimeOffset ClientDate { get; set; }

		[DataMember]
		public string ProductName { get; set; }

		/// <summary>
		/// Optional members left out by older senders deserialize as null, so every optional field
		/// here is nullable or a reference type.
		/// </summary>
		[DataMember(IsRequired = false)]
		public string ClientVersion { get; set; }

		[DataMember(IsRequired = false)]
		public string TargetVersion { get; set; }

		[DataMember(IsRequired = false)]
		public int? ExitCode { get; set; }

		/// <summary>
		/// Null when no gate applies; it names the single check that blocked an update.
		/// </summary>
		[DataMember(IsRequired = false)]
		public ClientUpdateGate? Gate { get; set; }

		[DataMember(IsRequired = false)]
		public DateTimeOffset? AvailableFrom { get; set; }

		[DataMember(IsRequired = false)]
		public string Summary { get; set; }
	}
}
