/*
 * Asks for the accounts to purge on one backup server, named by its domain name.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class AccountToPurgeRequest
    {
        [DataMember]
        public string BackupServerDomainName { get; set; }
    }
    
}
