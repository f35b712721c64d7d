/*
 * Gives the affected account names together with a separate count of the events purged.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class ReadyToPurgeEventsResponse
    {
        [DataMember]
        public string[] PurgedEventsForAccounts { get; set; }

        [DataMember]
        public int NumberOfPurgedEvents { get; set; }
    }
}
