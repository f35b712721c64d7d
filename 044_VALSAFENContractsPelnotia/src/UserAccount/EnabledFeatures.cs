using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount
{
	/// <summary>
	/// Represents the state of enabled features
	/// </summary>
	[Serializable]
	[DataContract]
	[XmlType(TypeName = "EnabledFeaturesContract")]
	public class EnabledFeatures
	{
		/// <summary>
		/// Gets or sets a value indicating whether advanced folder backup is enabled for the installed client
		/// </summary>
		[DataMember]
		public bool AdvancedFolder { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether SQL server backup is enabled for the installed client
		/// </summary>
		[DataMember]
		public bool Sql { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether Exchange backup is enabled for the installed client
		/// </summary>
		[DataMember]
		public bool Exchange { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether LocalBackup Tab is enabled for the installed client
		/// </summary>
		[DataMember]
		public bool LocalBackup { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether bandwidth throttling is enabled
		/// </summary>
		[DataMember]
		public bool BandwidthThrottling { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether upgrade step is enabled
		/// </summary>
		[DataMember]
		public bool UpgradeStep { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether congratulations step is enabled
		/// </summary>
		[DataMember]
		public bool CongratulationsStep { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether bare metal recovery is enabled
		/// </summary>
		[DataMember]
		public bool BareMetal { get; set; }

		[DataMember]
		public bool MigrationSnapshot { get; set; }

		[DataMember]
		public bool MigrationSettings { get; set; }

		/// <summary>
		/// Disables all features (use when client version is not supported)
		/// </summary>
		/// <returns>Counstructed object</returns>
		public static EnabledFeatures DisableAll()
		{
			// All flags are bool and start false, so a default instance already has every feature
			// disabled; adding a flag that defaults to true would break this.
			return new EnabledFeatures();
		}
	}
}
