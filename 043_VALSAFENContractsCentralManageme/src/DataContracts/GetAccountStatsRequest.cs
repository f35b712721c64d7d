using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    /// <summary>
    /// Days sets the stats window for one account within one entity.
    /// </summary>
    [DataContract]
    public class GetAccountStatsRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Unique identifier for e-store client (Vendors who use Central Management).
        /// </summary>
        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public int Days { get; set; }
    }
}
