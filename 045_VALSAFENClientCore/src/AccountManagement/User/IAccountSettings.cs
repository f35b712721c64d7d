/*
 * Account preferences shared by Account, whose setters can have side effects, and the plain
 * AccountSettings.
 */
namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public interface IAccountSettings
    {
        bool SendEmailReport { get; set; }

        string Email { get; set; }

        CacheLevel CacheLevel { get; set; }

        bool IsFirstAppLaunch { get; set; }

        System.DateTime LastBackupTime { get; set; }

        /// <summary>
        /// Protected form only; Account derives ExchangePassword from it through ProtectString.
        /// </summary>
        string ExchangePasswordEnc { get; set; }

        string ExchangeUser { get; set; }

        string PassPhraseEncrypted { get; set; }

        long IntlCacheFloorThresholdInMb { get; set; }

        long IntlCacheCeilingThresholdInMb { get; set; }

        bool IsLocalBackupOn { get; set; }

        string LocalBackupDestinationFolder { get; set; }

        string SID { get; set; }
    }
}
