/*
 * Returns the thresholds for all requested entities as one list of
 * MonitoringAbnormalBackupScopeSettings entries.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetMonitoringAbnormalBackupScopeSettingsResult
    {
        [DataMember]
        public List<MonitoringAbnormalBackupScopeSettings> Settings { get; set; }
    }
}
