/*
 * Gives a date range for finding expired accounts to purge; neither end is nullable, so an absent
 * value reads as DateTime.MinValue.
 */
namespace VALSAFEN.Contracts.Pelnotia.DataContracts.PelnotiaApi.AccountService
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public class ExpiredAccountsToPurgeRequest
    {
        [DataMember]
        public DateTime FromEventsDate { get; set; }

        [DataMember]
        public DateTime DueEventsDate { get; set; }
    }
}
