/*
 * Serializable account record for one application user: user name and password, numeric ids with
 * names for the user's entity and its parent entity, rebranded and active flags, a role code and a
 * locale id. No member is marked required, so a message missing an element still deserializes and
 * leaves that property null, zero or false.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.ApplicationUser
{
    /// <summary>
    /// Without an explicit Namespace, the contract namespace comes from the CLR namespace, unlike
    /// the backup-policy contracts that set one.
    /// </summary>
    [DataContract]
    public class ApplicationUser
    {
        [DataMember]
        public string UserName { get; set; }

        [DataMember]
        public string Password { get; set; }

        [DataMember]
        public int ApplicationUserId { get; set; }

        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public int ParentEntityId { get; set; }

        [DataMember]
        public string ParentEntityName { get; set; }

        [DataMember]
        public bool IsRebranded { get; set; }

        [DataMember]
        public bool IsActive { get; set; }

        [DataMember]
        public string RoleCode { get; set; }

        [DataMember]
        public int LocaleId { get; set; }
    }
}
