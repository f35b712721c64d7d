/*
 * Serializable data contracts for an Autotask integrator: API credentials, an integration code, a
 * matching condition, a default set of ticket field IDs and a list of further sets.
 * AutotaskEventFilelds pairs a BackupType and an EventType with Autotask priority, ticket type,
 * category, issue and sub-issue IDs, all kept as strings.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class AutotaskEventFilelds
    {        
        [DataMember]
        public string BackupType { get; set; }
        [DataMember]
        public string EventType { get; set; }

        [DataMember]
        public string AutotaskPriorityId { get; set; }
        [DataMember]
        public string AutotaskTicketTypeId { get; set; }
        [DataMember]
        public string AutotaskTicketCategoryId { get; set; }
        [DataMember]
        public string AutotaskIssueTypeId { get; set; }
        [DataMember]
        public string AutotaskSubIssueTypeId { get; set; }        
    }

    [DataContract]
    public class AutotaskIntegratorSettings
    {
        [DataMember]
        public int IntegratorEntityId { get; set; }

        [DataMember]
        public string ApiUserName { get; set; }

        [DataMember]
        public string ApiUserPassword { get; set; }

        [DataMember]
        public AutotaskEventFilelds DefaultAutotaskEventFilelds { get; set; }

        /// <summary>
        /// Each entry carries its own BackupType and EventType, which is what distinguishes one
        /// entry in this list from another and from the default set.
        /// </summary>
        [DataMember]
        public List<AutotaskEventFilelds> OverriddenAutotaskEventFilelds { get; set; }

        [DataMember]
        public AutotaskConfigurationItemsMatchingCondition ConfigurationItemsMatchingCondition { get; set; }

        [DataMember]
        public string IntegrationCode { get; set; }
    }
}
