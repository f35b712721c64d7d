/*
 * Asks which monitored users have events to purge for one entity, optionally for all its
 * descendant accounts too, with a first event date and a PurgeEventsScope from the public API
 * contracts.
 */
using System;
using System.Runtime.Serialization;
using VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class MonitoredUsersEventsToPurgeRequest
    {
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public bool ForAllDescedantAccounts { get; set; }

        [DataMember]
        public DateTime FirstEventOccuranceDate { get; set; }

        [DataMember]
        public PurgeEventsScope PurgeEventsScope { get; set; }
    }
}
