/*
 * Links the entity where events occur to the entity that monitors them. It also gives both names,
 * the error and warning email address, and the EntityType of the entity and of its parent.
 */
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.Entity;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class ErrorWarningEmailConfig
    {
        [DataMember]
        public int EventEntityID { get; set; }

        [DataMember]
        public string EventEntityName { get; set; }

        [DataMember]
        public int MonitorEntityID { get; set; }

        [DataMember]
        public string MonitorEntityName { get; set; }

        [DataMember]
        public string ErrorsWarningsEmail { get; set; }

        [DataMember]
        public EntityType EntityType { get; set; }

        [DataMember]
        public EntityType ParentEntityType { get; set; }
    }
}
