/*
 * Lists the names of the accounts whose events were purged.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    [DataContract]
    public class PurgeEventsResponse
    {
        [DataMember]
        public string[] PurgedEventsForAccounts { get; set; }
    }
}
