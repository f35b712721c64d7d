/*
 * Describes one storage container by type, name and location; like its parent, it has no
 * DataContract attributes.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using VALSAFEN.Contracts.Pelnotia.UserAccount;

    public class InternalStorageConfiguration
    {
        public StorageType StorageType { get; set; }

        public string ContainerName { get; set; }

        public string ContainerLocation { get; set; }
    }
}
