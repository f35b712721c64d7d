/*
 * Describes one account queued for purging: its username and whether the purge needs a wipe
 * certificate.
 */
using System.Runtime.Serialization;

namespace VALSAFEN.Contracts.Pelnotia.Internal.AccountService
{
    [DataContract]
    public class AccountToPurgeDetails
    {
        [DataMember]
        public string AccountUsernameToPurge { get; set; }
        [DataMember]
        public bool RequiresWipeCertificate { get; set; }
    }
}
