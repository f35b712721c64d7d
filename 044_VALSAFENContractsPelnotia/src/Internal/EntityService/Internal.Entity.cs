/*
 * Data contracts pairing an entity's id and name with a single contact or integration setting: an
 * errors-and-warnings email with entity and parent types, or an outbound API URL.
 */
using System;
using System.Runtime.Serialization;

using VALSAFEN.Contracts.Pelnotia.Entity;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class EntityInfoWithErrorsWarningsEmail
    {
        /// <summary>
        /// Members are optional because IsRequired defaults to false, so missing ones arrive as
        /// defaults such as 0 or null.
        /// </summary>
        [DataMember]
        public Int32 EntityId { get; set; }

        [DataMember]
        public String EntityName { get; set; }

        [DataMember]
        public String ErrorsWarningsEmail { get; set; }

        [DataMember]
        public EntityType EntityType { get; set; }

        [DataMember]
        public EntityType ParentEntityType { get; set; }
    }


    [DataContract]
    public class EntityInfoWithOutboundApi
    {
        [DataMember]
        public Int32 EntityId { get; set; }

        [DataMember]
        public String EntityName { get; set; }

        [DataMember]
        public String OutboundApiUrl { get; set; }
    }
}
