/*
 * Returns integrator settings and per-entity monitoring items as two separate lists for the
 * requested entities.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetAutotaskConfigurationsResult
    {
        [DataMember]
        public List<AutotaskIntegratorSettings> AutotaskIntegrators { get; set; }

        [DataMember]
        public List<AutotaskEntityMonitoringItem> AutotaskEntityMonitoringItems { get; set; }
    }
}
