/*
 * Describes one account for GetAccountInfoResponse: identity fields, current server names,
 * backupset and quota flags, the email report choice, security and cache settings, and two size
 * figures.
 */
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using System.Runtime.Serialization;

namespace VALSAFEN.SDK.Contracts.DataContracts
{
    /// <summary>
    /// No DataMember here sets a Name, so each property's own name becomes its serialized element
    /// name, and renaming a property changes the wire contract for any peer built from the old one.
    /// </summary>
    [DataContract]
    public class AccountInfoContract
    {
        [DataMember]
        public long AccountSize { get; set; }

        [DataMember]
        public string CurrentBackupServerName { get; set; }

        [DataMember]
        public string CurrentUploadServerName { get; set; }

        [DataMember]
        public string Email { get; set; }

        [DataMember]
        public int EntityId { get; set; }

        [DataMember]
        public bool HasConfiguredExchangeBackupset { get; set; }

        [DataMember]
        public bool HasConfiguredMsSqlBackupset { get; set; }

        [DataMember]
        public bool IsBackupBlockedDueToAccountOverQuota { get; set; }

        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public bool SendEmailReport { get; set; }

        [DataMember]
        public SecurityTypeContract SecurityType { get; set; }

        [DataMember]
        public CacheLevelContract CacheLevel { get; set; }

        [DataMember]
        public long UsedSpace { get; set; }
    }
}
