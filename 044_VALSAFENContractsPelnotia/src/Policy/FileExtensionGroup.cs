namespace VALSAFEN.Contracts.Pelnotia.Policy
{
	/// <summary>
	/// Values 1 and 2 are the fixed groups; Custom is 3, not 5 as in BackupSetScannerFilterType.
	/// </summary>
	public enum FileExtensionGroup
	{
		None = 0,

		// 'Normal' groups:
		Documents = 1,
		Images = 2,

		// 'Custom' group
		Custom = 3,

		// Members the client uses that have no name above; the server's numbers for them
		// are not known, so they follow on.
		FixedDrive
	}
}
