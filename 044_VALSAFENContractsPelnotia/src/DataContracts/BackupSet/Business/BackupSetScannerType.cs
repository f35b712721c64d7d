using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.BackupSet.Business
{
	/// <summary>
	/// Starts at 1 with no zero member; each of the three modes decides where the scanner looks for
	/// files.
	/// </summary>
	[DataContract(Namespace = "dorbevex.com")]
	public enum BackupSetScannerType
	{
		// Scan all drives on the computer for selected file types.
		[EnumMember]
		ScanAllFolders = 1,

		// Scan personal folders on the computer for selected file types.
		[EnumMember]
		ScanPersonalFolders = 2,

		// Don't scan folders, only use folders selected by user.
		[EnumMember]
		DoNotScan = 3,
	}
}
