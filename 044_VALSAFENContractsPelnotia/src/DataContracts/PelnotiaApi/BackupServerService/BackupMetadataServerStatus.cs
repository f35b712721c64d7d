namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
	/// <summary>
	/// Values match MountPointStatus one for one, so the two can be compared by number.
	/// </summary>
	public enum BackupMetadataServerStatus
	{
		/// <summary>
		/// Unknown
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Dead
		/// </summary>
		Dead = 1,

		/// <summary>
		/// Passive
		/// </summary>
		Passive = 2,

		/// <summary>
		/// Active
		/// </summary>
		Active = 3
	}
}
