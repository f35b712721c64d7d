/*
 * One day's combined event indicator for an account, identified by account name, account type and
 * client date.
 */
using System;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class DayAggregatedHistoryEvent
    {
        [DataMember]
        public string AccountName { get; set; }
        /// <summary>
        /// IsRequired = false is the default; an absent AccountType leaves the enum at its zero
        /// value.
        /// </summary>
        [DataMember(IsRequired = false)]
        public AccountType AccountType { get; set; }
        [DataMember]
        public DateTime ClientDate { get; set; }
        [DataMember]
        public EventIndicator AggregatedIndicator { get; set; }
    } 
}
