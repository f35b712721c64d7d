/*
 * Pairs an account name with the event statistics gathered for it, held as an EventsStatsInfo.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class GetAccountStatsResponse
    {
        [DataMember]
        public string AccountName { get; set; }

        /// <summary>
        /// Stats info.
        /// </summary>
        [DataMember]
        public EventsStatsInfo StatsInfoForAccount { get; set; }
    }
}
