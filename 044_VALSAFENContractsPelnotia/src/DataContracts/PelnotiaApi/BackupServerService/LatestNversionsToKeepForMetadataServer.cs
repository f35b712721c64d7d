/*
 * Groups per-user version-keeping settings under one metadata server id; an absent Settings list
 * deserializes as null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.BackupServerService
{
    [DataContract]
    public class LatestNversionsToKeepForMetadataServer
    {
        [DataMember]
        public List<LatestNversionsToKeepForUser> Settings { get; set; }

        [DataMember]
        public int BackupMetadataServerId { get; set; }

    }
}
