/*
 * Returns a list of LatestNversionsToKeepForMetadataServer entries, not the per-user
 * LatestNversionsToKeepForUser type.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService.Results
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    public class GetLatestNversionsToKeepSettingsResult
    {
        [DataMember]
        public List<LatestNversionsToKeepForMetadataServer> Settings { get; set; }
    }
}
