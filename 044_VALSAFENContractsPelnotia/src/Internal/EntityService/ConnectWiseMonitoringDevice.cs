/*
 * Serializable data contract naming one monitored device by its account name and system name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]  
    public class ConnectWiseMonitoringDevice
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
    }
}
