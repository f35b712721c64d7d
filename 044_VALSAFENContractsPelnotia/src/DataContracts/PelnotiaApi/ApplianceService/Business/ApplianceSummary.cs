/*
 * Summarises one appliance by id, name, entity, purchased capacity and protected primary space.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.ApplianceService.Business
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ApplianceSummary
    {
        [DataMember]
        public Guid ApplianceId { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public int EntityId { get; set; }

        /// <summary>
        /// Nullable, so an appliance with no purchased value reports null rather than 0; the
        /// protected byte count is never null.
        /// </summary>
        [DataMember]
        public int? PurchasedProtectedGb { get; set; }

        [DataMember]
        public long PrimarySpaceProtectedBytes { get; set; }
    }
}
