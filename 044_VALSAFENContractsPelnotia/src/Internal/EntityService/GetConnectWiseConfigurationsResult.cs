/*
 * Returns three separate lists for the requested entities: full company settings, integrator
 * settings and per-entity monitoring items. Nothing in the type ties an entry in one list to an
 * entry in another.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class GetConnectWiseConfigurationsResult
    {
        [DataMember]
        public List<CentralManagementConnectWiseSettings> FullCompanySettings { get; set; }

        [DataMember]
        public List<ConnectWiseIntegratorSettings> ConnectWiseIntegrators { get; set; }

        [DataMember]
        public List<ConnectWiseEntityMonitoringItem> ConnectWiseEntityMonitoringItems { get; set; }
    }
}
