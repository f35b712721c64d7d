/*
 * Serializable data contract that bundles ConnectWise connection details with the names and
 * identifiers linking a monitor entity to an entity. The connection details are the site, the
 * company, and the integrator user name and password.
 */
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class CentralManagementConnectWiseSettings
    {
        /// <summary>
        /// MonitorEntityId and EntityId are separate ints, matched further down by
        /// MonitorEntityName and EventEntityName.
        /// </summary>
        [DataMember]
        public int MonitorEntityId { get; set; }
        [DataMember]
        public int EntityId { get; set; }
        [DataMember]
        public string Site { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public string IntegratorUsername { get; set; }
        [DataMember]
        public string IntegratorPassword { get; set; }
        [DataMember]
        public string ManagedItSolutionName { get; set; }
        [DataMember]
        public string MonitorEntityName { get; set; }
        [DataMember]
        public string EventEntityName { get; set; }
        [DataMember]
        public string ConnectWiseCompanyIdentifier { get; set; }
    }
}
