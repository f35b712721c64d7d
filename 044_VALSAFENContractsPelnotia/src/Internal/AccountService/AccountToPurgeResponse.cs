/*
 * Returns the accounts to purge as AccountToPurgeDetails entries; the list stays null unless the
 * sender fills it.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class AccountToPurgeResponse
    {
        [DataMember]
        public List<AccountToPurgeDetails> AccountsToPurge { get; set; }
    }
}
