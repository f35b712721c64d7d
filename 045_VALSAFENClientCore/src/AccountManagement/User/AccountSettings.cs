/*
 * Plain implementation of IAccountSettings with auto-properties and no validation. Unlike Account,
 * setting PassPhraseEncrypted here clears no cached key, and ExchangePasswordEnc is stored exactly
 * as given.
 */
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SharedContext.Logging;
using System;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public class AccountSettings : IAccountSettings
    {
        public bool SendEmailReport { get; set; }

        public string Email { get; set; }

        public CacheLevel CacheLevel { get; set; }

        public bool IsFirstAppLaunch { get; set; }

        public DateTime LastBackupTime { get; set; }

        public string ExchangePasswordEnc { get; set; }

        public string ExchangeUser { get; set; }

        public string PassPhraseEncrypted { get; set; }

        public long IntlCacheFloorThresholdInMb { get; set; }

        public long IntlCacheCeilingThresholdInMb { get; set; }

        public bool IsLocalBackupOn { get; set; }

        public string LocalBackupDestinationFolder { get; set; }

        public string SID { get; set; }
    }
}
