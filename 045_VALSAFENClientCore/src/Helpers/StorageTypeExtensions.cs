using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Client.Core.Helpers
{
    public static class StorageTypeExtensions
    {
        /// <summary>
        /// Every storage type but the Pelnotia cloud (EVSATO) is a cloud bucket outside the backup
        /// servers, reached through an upload plug-in.
        /// </summary>
        public static bool IsPrivateStorage(this StorageType storageType)
        {
            return storageType != StorageType.EVSATO;
        }
    }
}
