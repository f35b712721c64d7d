/*
 * Names the backup server whose version-keeping settings are requested; the name is optional.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Requests
{
    using System.Runtime.Serialization;

    [DataContract]
    public class GetLatestNversionsToKeepSettingsRequest
    {
        [DataMember]
        public string BackupServerName { get; set; }
    }
}
