/*
 * Cloud backup settings for one entity; without a DataContract attribute it serializes through its
 * public read/write properties.
 */
namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    public class EntityCloudBackupSettings
    {
        public int EntityId { get; set; }

        public string CloudBackupDatacenterApiUrl { get; set; }

        public string EntityName { get; set; }

        public string Mail { get; set; }
    }
}
