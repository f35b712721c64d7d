/*
 * Flat XML-serializable copy of a history event, with nullable properties for most of its figures,
 * dates and flags.
 */
namespace VALSAFEN.Contracts.CentralManagement.OutboundEventsSenderPlugin
{
    using System;
    using System.Xml.Serialization;


	/// <summary>
	/// XmlSerializer builds this type through the implicit parameterless constructor and writes its
	/// public read-write properties.
	/// </summary>
	[Serializable]
// ReSharper disable once InconsistentNaming
	public class HistoryEventInfo
	{
// ReSharper disable once InconsistentNaming
		public long EventID { get; set; }
		
		public long EntityID { get; set; }
        
		/// <summary>
		/// AccountType is a nullable long here, not the AccountType enum used by the data
		/// contracts, and IsNullable = true makes XmlSerializer write a null value as an xsi:nil
		/// element.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public long? AccountType { get; set; }

		public string AccountName { get; set; }

		public string SystemName { get; set; }

		public string EventType { get; set; }

		public DateTime? ClientDate { get; set; }

		public bool? IsScheduled { get; set; }

		public long? BackupDuration { get; set; }

		public long? TotalFilesCount { get; set; }

		public long? TotalFilesSize { get; set; }

		public long? UploadedFilesCount { get; set; }

		public long? UploadedFilesSize { get; set; }

		public long? ErrorFilesCount { get; set; }

		public long? ErrorFilesSize { get; set; }

		public long? UnchangedFilesCount { get; set; }

		public long? UnchangedFilesSize { get; set; }

		public string Indicator { get; set; }

		public string BackupId { get; set; }

		public string ClientVersion { get; set; }

		public string EventBackupType { get; set; }

		public string JobName { get; set; }
		
		public int? EventThreshold { get; set; }

		/// <summary>
		/// IsMuted is the only non-nullable bool here, so it is always written, as false when never
		/// set.
		/// </summary>
		public bool IsMuted { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// ServerDate and ClientDate are both nullable, so either one can be missing on its own.
		/// </summary>
		public DateTime? ServerDate { get; set; }
	}
}
