/*
 * Pairs a username with a raw used-space figure, as a plain class without serialization
 * attributes.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.BackupSynchronizationService
{
	public class RawBackupDataItem
	{
		public string Username
		{
			get;
			set;
		}

		public long RawUsedSpace
		{
			get;
			set;
		}
	}
}
