/*
 * Summarises an entity: id, full and short names, a general contact email, a trial payment plan
 * value and partner login details. PartnerPassword is serialized as a plain string member.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.EntityService
{
    [DataContract]
    public class EntityInfo
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string EntityName { get; set; }

        [DataMember]
        public string EntityShortName { get; set; }

        [DataMember]
        public string GeneralContactEmail { get; set; }

        [DataMember]
        public string CTCWithTrialPaymentPlan { get; set; }

        [DataMember]
        public string PartnerUsername { get; set; }

        [DataMember]
        public string PartnerPassword { get; set; }
    }
}
