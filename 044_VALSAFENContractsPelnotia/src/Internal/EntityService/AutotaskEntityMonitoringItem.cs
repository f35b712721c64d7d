/*
 * Serializable data contract describing how one entity is linked to an Autotask account and queue
 * for monitoring. It is carried between services by the DataContract serializer.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class AutotaskEntityMonitoringItem
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public long AutotaskAccountId { get; set; }
        [DataMember]
        public string AutotaskAccountName { get; set; }
        [DataMember]
        public string ClientName { get; set; }
        [DataMember]
        public List<string> BackupTypesFilter { get; set; }
        [DataMember]
        public List<string> EventTypesFilter { get; set; }
        [DataMember]
        public long AutotaskQueueId { get; set; }
        [DataMember]
        public string AutotaskQueueName { get; set; }
        [DataMember]
        public string CloseStatusId { get; set; }
        /// <summary>
        /// Nullable, so an absent value can be told apart from an explicit false after
        /// deserialization.
        /// </summary>
        [DataMember]
        public bool? PushSuccessfulBackups { get; set; }
    }
}
