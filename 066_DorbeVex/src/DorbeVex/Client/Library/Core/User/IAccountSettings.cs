/*
 * Per-account settings, all read-write: email reporting, cache level, internal cache floor and
 * ceiling thresholds in megabytes, a first-launch flag, last backup time, Exchange user and
 * password, an encrypted pass phrase, the local backup switch and folder, and SID.
 */
namespace DorbeVex.Client.Library.Core.User
{
    using VALSAFEN.Client.Core;
    using VALSAFEN.Client.Core.AccountManagement;
    using System;

    public interface IAccountSettings
    {
        Boolean SendEmailReport { get; set; }
        string Email { get; set; }
        CacheLevel CacheLevel { get; set; }
        Boolean IsFirstAppLaunch { get; set; }
        DateTime LastBackupTime { get; set; }
        string ExchangePasswordEnc { get; set; }
        string ExchangeUser { get; set; }
        string PassPhraseEncrypted { get; set; }
        /// <summary>
        /// Both thresholds are in MB, per their names; a value of 1024 therefore means one
        /// gigabyte.
        /// </summary>
        long IntlCacheFloorThresholdInMb { get; set; }
        long IntlCacheCeilingThresholdInMb { get; set; }
        Boolean IsLocalBackupOn { get; set; }
        string LocalBackupDestinationFolder { get; set; }
        string SID { get; set; }
    }
}
