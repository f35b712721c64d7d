/*
 * Data contracts for a claims lookup: an empty request type and a result that carries an
 * AdfsClaims set alongside a backup account, a root entity ID and a message.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.DataContracts.Adfs {

    /// <summary>
    /// Claims known to the ADFS IdP
    /// </summary>
    public class AdfsClaims {

        public AdfsClaims() { }

        [DataMember]
        public string DomainUser { get; set; }

        [DataMember]
        public string DomainUser2K { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public string Phone { get; set; }

        [DataMember]
        public string FullName { get; set; }

        /// <summary>
        /// The constructor does not create this list, so it stays null until a caller or the
        /// deserializer assigns it.
        /// </summary>
        [DataMember]
        public List<int> AllowedEntityIDs { get; set; }
    }

    [DataContract]
    public class GetAdfsClaimsRequest {

        public GetAdfsClaimsRequest() { }
    }

    [DataContract]
    public class GetAdfsClaimsResult {

        [DataMember]
        public AdfsClaims Claims { get; set; }

        [DataMember]
        public string BackupAccount { get; set; }

        /// <summary>
        /// A non-nullable int, so it reads 0 whenever no value was set.
        /// </summary>
        [DataMember]
        public int RootEntityID { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
