/*
 * Event-sending settings: two on/off switches and a ping interval. DoSendRecoveryEvents is
 * optional, so an omitted value reads as false.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class Settings
    {
        [DataMember]
        public bool DoSendEvents { get; set; }

        [DataMember]
        public int PingInterval { get; set; }

        [DataMember(IsRequired = false)]
        public bool DoSendRecoveryEvents { get; set; }
    }
}
