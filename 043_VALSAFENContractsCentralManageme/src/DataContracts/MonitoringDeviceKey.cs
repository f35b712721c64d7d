/*
 * Composite key selecting one monitoring device by entity id, account name, system name and
 * account type; the class defines no equality members of its own.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class MonitoringDeviceKey
    {
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string SystemName { get; set; }
        [DataMember]
        public AccountType AccountType { get; set; }
    }
}
