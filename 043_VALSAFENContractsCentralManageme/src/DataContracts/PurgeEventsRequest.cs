using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.CentralManagement.DataContracts
{
    /// <summary>
    /// Token and EntityId scope the purge to one vendor.
    /// </summary>
    [DataContract]
    public class PurgeEventsRequest
    {
        [DataMember]
        public string AuthenticationToken { get; set; }

        /// <summary>
        /// Unique identifier for e-store client (Vendors who use Central Management).
        /// </summary>
        [DataMember]
        public int EntityId { get; set; }

        /// <summary>
        /// Null and None (0) both select no scope flags; how each is handled is up to the service.
        /// </summary>
        [DataMember]
        public PurgeEventsScope? PurgeEventsScope { get; set; }
    }
}
