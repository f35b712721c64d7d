/*
 * Request and result contracts for getting a backup account from a serialized token response;
 * Result resolves to the UserAccount namespace's enum, not the DataContracts.Adfs enum of the same
 * name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.UserAccount {

    [DataContract]
    public class GetAdfsBackupAccountRequest {

        /// <summary>
        /// With IsRequired, deserialization fails when this element is missing from the incoming
        /// message.
        /// </summary>
        [DataMember(IsRequired = true)]
        public string AdfsRstResponseSerialized { get; set; }
    }

    [DataContract]
    public class GetAdfsBackupAccountResult {

        [DataMember]
        public GetAdfsBackupAccountResultEnum Result { get; set; }

        [DataMember]
        public string BackupAccount { get; set; }

        [DataMember]
        public string DomainUser { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
