/*
 * Marks one account, by username, as purged on the backup server named by its domain name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class SetPurgedAccountRequest
    {
        [DataMember]
        public string AccountUserNameToPurge { get; set; }
        [DataMember]
        public string BackupServerDomainName { get; set; }
    }
}
