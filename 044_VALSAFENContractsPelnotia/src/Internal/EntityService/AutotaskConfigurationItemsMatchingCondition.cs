/*
 * Serializable data contract holding a configuration item field name, an operation string and an
 * event field name, carried together as one matching condition.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class AutotaskConfigurationItemsMatchingCondition
    {
        [DataMember]
        public string ConfigurationItemUdfFieldName { get; set; }
        [DataMember]
        public string Operation { get; set; }
        [DataMember]
        public string EventFieldName { get; set; }
    }
}
