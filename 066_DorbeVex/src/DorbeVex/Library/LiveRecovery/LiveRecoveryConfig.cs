/*
 * Plain data record pairing a local and a remote folder for an account.
 */
namespace DorbeVex.Library.LiveRecovery
{
    public class LiveRecoveryConfig
    {
        public long Id { get; set; }
        public long AccountId { get; set; }
        public string LocalFolder { get; set; }
        public string RemoteFolder { get; set; }
        public string RemoteSystem { get; set; }
    }
}
