/*
 * Maps rows of the tbl_config table to Account objects and writes them back, one row per login
 * keyed by tUserName. Reads go through NewAccountFrom, which builds Credentials with
 * GetCredentials and then normalises the IntelliCache thresholds. Save tries an UPDATE first and
 * falls back to an INSERT, and only the INSERT path publishes NewAccountCreatedMessage. The stored
 * password passes through GetPasswordEnc on write and GetCredentials on read, which must stay
 * symmetric because the SSO marker is folded into the protected string.
 */
using DorbeVex.Common.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement;
using VALSAFEN.Client.Core.AccountManagement.User;

using VALSAFEN.Client.Core.DB.Schemas;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using Account = VALSAFEN.Client.Core.AccountManagement.User.Account;

using VALSAFEN.SharedEverywhere;
using Operations;

#pragma warning disable CS1591
namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class AccountRepository : IAccountRepository
    {
        /// <summary>
        /// Prepended to the password before protection to record that the credentials came from
        /// SSO; GetCredentials strips it again and sets IsBySso, so changing this value makes
        /// stored SSO passwords read back as plain ones that still carry the old prefix.
        /// </summary>
        public const string SsoLocalPrefix = "{185C184D-F53F-414C-97F1-C4C87B65A81C}";
        private readonly IDatabase _db;


        public AccountRepository(IDatabase db)
        {
            Guard.AgainstNull(db, "db");
            _db = db;
        }


        /// <summary>
        /// Every row goes through NewAccountFrom, so threshold normalisation applies to each loaded
        /// account; an empty table gives an empty list.
        /// </summary>
        public IList<Account> LoadAll() => _db.ExecuteQuery("SELECT * FROM tbl_config").Select(NewAccountFrom).ToList();

        /// <summary>
        /// LIMIT 1 keeps this to at most one row, since only existence matters.
        /// </summary>
        public bool Any() => _db.ExecuteQuery("SELECT * FROM tbl_config LIMIT 1").Any();

        /// <summary>
        /// Returns null when no row matches the login; a null or empty username is rejected by the
        /// guard before any query runs.
        /// </summary>
        public Account Load(string username)
        {
            Guard.AgainstNullOrEmpty(username, nameof(username));
            var row = _db.ExecuteOne("tbl_config", "tUserName", username);
            if (row != null)
                return NewAccountFrom(row);
            return null;
        }

        /// <summary>
        /// Refreshes an existing object in place from its row. Unlike NewAccountFrom it leaves
        /// credentials and the cleanup fields untouched and does not call
        /// ResolveIntelliCacheSettings, so the thresholds arrive exactly as stored.
        /// </summary>
        public void ReLoad(Account account)
        {
            var row = _db.ExecuteOne("tbl_config", "tUserName", account.Login);

            account.AccountSize = row.As<long>("tAccSpace");
            account.SendEmailReport = row.As<bool>("bEmailReportsToBeSent");
            account.Email = row.As<string>("tEmailAddressToSendReportsTo");
            account.CacheLevel = row.As<AccountManagement.CacheLevel>("numCachingLevel");
            account.IsFirstAppLaunch = row.As<bool>("bFirstLaunchBackupWizard");
            account.LastBackupTime = row.As<DateTime>("lastBackupTime");
            account.ExchangeUser = row.As<string>("exchangeUser");
            account.ExchangePasswordEnc = row.As<string>("exchangePassword");
            account.PassPhraseEncrypted = row.As<string>("privateKey");
            account.IntlCacheFloorThresholdInMb = row.As<int>("intlCacheFloorThresholdInMB");
            account.IntlCacheCeilingThresholdInMb = row.As<int>("intlCacheCeilingThresholdInMB");
            account.IsLocalBackupOn = row.As<bool>("isLocalBackupOn");
            account.LocalBackupDestinationFolder = row.As<string>("localBackupDestinationFolder");
            account.SID = row.As<string>("SID");
        }

        /// <summary>
        /// Column names here must match those written by Update and Insert; the cleanup columns are
        /// read here but written only by UpdateCleanUpParameters.
        /// </summary>
        private Account NewAccountFrom(DatabaseRow row)
        {
            var account = new Account(GetCredentials(row))
            {
                AccountSize = row.As<long>("tAccSpace"),
                SendEmailReport = row.As<bool>("bEmailReportsToBeSent"),
                Email = row.As<string>("tEmailAddressToSendReportsTo"),
                CacheLevel = row.As<AccountManagement.CacheLevel>("numCachingLevel"),
                IsFirstAppLaunch = row.As<bool>("bFirstLaunchBackupWizard"),
                LastBackupTime = row.As<DateTime>("lastBackupTime"),
                ExchangeUser = row.As<string>("exchangeUser"),
                ExchangePasswordEnc = row.As<string>("exchangePassword"),
                PassPhraseEncrypted = row.As<string>("privateKey"),
                IntlCacheFloorThresholdInMb = row.As<int>("intlCacheFloorThresholdInMB"),
                IntlCacheCeilingThresholdInMb = row.As<int>("intlCacheCeilingThresholdInMB"),
                IsLocalBackupOn = row.As<bool>("isLocalBackupOn"),
                LocalBackupDestinationFolder = row.As<string>("localBackupDestinationFolder"),
                SID = row.As<string>("SID"),
                LastCleanUp = row.As<DateTime>("lastCleanUp"),
                CleanupFilesPointer = row.As<byte[]>("cleanupFilesPointer"),
                CleanupDeltasPointer = row.As<byte[]>("cleanupDeltasPointer"),
                CleanupSharedFilesPointer = row.As<byte[]>("cleanupSharedFilesPointer")
            };
            ResolveIntelliCacheSettings(account);
            return account;
        }

        /// <summary>
        /// Replaces both thresholds with defaults if either is zero or negative, then caps the
        /// ceiling at IntlCacheThresholdMax and the floor at the ceiling. Example: a stored floor
        /// of 300 and ceiling of 200 keep the ceiling at 200 when the maximum is above 200, and the
        /// floor drops to 200.
        /// </summary>
        private void ResolveIntelliCacheSettings(IAccountSettings accountSettings)
        {
            if (accountSettings.IntlCacheFloorThresholdInMb <= 0 ||
                accountSettings.IntlCacheCeilingThresholdInMb <= 0)
            {
                var defaultFloorThreshold = ApplicationSettings.IntelliCacheFloorThreshold.BytesToMB();
                var defaultCeilingThreshold = ApplicationSettings.IntelliCacheCeilingThreshold.BytesToMB();

                // Guards against application settings that convert to zero or less, such as a byte
                // value under one megabyte.
                if (defaultFloorThreshold <= 0 || defaultCeilingThreshold <= 0)
                {
                    defaultFloorThreshold = 1;      // 1 mb
                    defaultCeilingThreshold = Account.IntlCacheCeilingThresholdDefault; // 5 GB
                }

                accountSettings.IntlCacheFloorThresholdInMb = defaultFloorThreshold;
                accountSettings.IntlCacheCeilingThresholdInMb = defaultCeilingThreshold;
            }

            accountSettings.IntlCacheCeilingThresholdInMb = Math.Min(accountSettings.IntlCacheCeilingThresholdInMb, Account.IntlCacheThresholdMax);
            // Runs after the ceiling cap so the floor can never end up above the final ceiling.
            accountSettings.IntlCacheFloorThresholdInMb = Math.Min(accountSettings.IntlCacheFloorThresholdInMb, accountSettings.IntlCacheCeilingThresholdInMb);
        }

        /// <summary>
        /// Update returns false when no row has this login, which is the signal to insert; an
        /// account is therefore created on its first save and updated on every later one.
        /// </summary>
        public void Save(Account account)
        {
            if (account == null)
                throw new ArgumentNullException(nameof(account));

            if (!Update(account))
                Insert(account);
        }

        /// <summary>
        /// Stores where the private-storage cleanup stopped and when it last finished.
        /// </summary>
        public void UpdateCleanUpParameters(Account account)
        {
            // This is the only statement that writes the four cleanup columns; Update and Insert
            // leave them alone, so these values must be persisted through this call.
            _db.ExecuteNonQuery(@"
UPDATE tbl_config
SET
    lastCleanUp = ?,
    cleanupFilesPointer = ?,
    cleanupDeltasPointer = ?,
    cleanupSharedFilesPointer = ?
WHERE
    tUserName = ?",
                account.LastCleanUp,
                account.CleanupFilesPointer,
                account.CleanupDeltasPointer,
                account.CleanupSharedFilesPointer,
                account.Login);
        }

        /// <summary>
        /// Deleting an unknown login affects no rows and raises nothing here.
        /// </summary>
        public void Delete(string userName)
        {
            _db.ExecuteNonQuery(@"
DELETE FROM tbl_config
WHERE tUserName = ?", userName);
        }

        /// <summary>
        /// Succeeds only when at least one row matched the login. privateKey is written as null
        /// unless the security type is UltrasafeMax, so saving an account of another type clears
        /// any stored value.
        /// </summary>
        private bool Update(Account account)
        {
            return _db.ExecuteNonQuery(@"
UPDATE tbl_config 
SET
    tPassword = ?,
    tAccSpace = ?,
    bEmailReportsToBeSent = ?, 
    tEmailAddressToSendReportsTo = ?, 
    numCachingLevel = ?, 
    bFirstLaunchBackupWizard = ?, 
    lastBackupTime = ?,
    exchangeUser = ?,
    exchangePassword = ?,
    privateKey = ?,
    intlCacheFloorThresholdInMB = ?,
    intlCacheCeilingThresholdInMB = ?,
    isLocalBackupOn = ?,
    localBackupDestinationFolder = ?,
    SID = ?
WHERE 
    tUserName = ?",
                GetPasswordEnc(account),
                account.AccountSize,
                account.SendEmailReport,
                account.Email,
                account.CacheLevel,
                account.IsFirstAppLaunch,
                account.LastBackupTime,
                account.ExchangeUser,
                account.ExchangePasswordEnc,
                account.SecurityType == SecurityType.UltrasafeMax ? account.PassPhraseEncrypted : null,
                account.IntlCacheFloorThresholdInMb,
                account.IntlCacheCeilingThresholdInMb,
                account.IsLocalBackupOn,
                account.LocalBackupDestinationFolder,
                account.SID,
                account.Login) > 0;
        }

        /// <summary>
        /// An empty password is stored as null. For SSO credentials the marker is prefixed before
        /// protection, e.g. password "abc" is stored as the protected form of the marker followed
        /// by "abc".
        /// </summary>
        public static string GetPasswordEnc(Account account)
        {
            var pass = account.Password;
            return string.IsNullOrEmpty(pass) ? null :
                ProtectString.Protect((account.Credentials.IsBySso ? SsoLocalPrefix : "") + pass);
        }

        /// <summary>
        /// Reverses GetPasswordEnc: unprotects tPassword, and if the result starts with the SSO
        /// marker, removes it and flags the credentials as SSO; a null or empty column yields a
        /// null password.
        /// </summary>
        public static Credentials GetCredentials(DatabaseRow row)
        {
            string pass = string.IsNullOrEmpty(row.As<string>("tPassword")) ? null :
                ProtectString.Unprotect(row.As<string>("tPassword"));
            bool isBySso = false;
            if (!string.IsNullOrEmpty(pass) && pass.StartsWith(SsoLocalPrefix))
            {
                pass = pass.Substring(SsoLocalPrefix.Length);
                isBySso = true;
            }

            return new Credentials
            {
                Login = row.As<string>("tUserName"),
                Password = pass,
                IsBySso = isBySso
            };
        }

        /// <summary>
        /// Column list and value order mirror Update, with tUserName added first; cleanup columns
        /// are left to their defaults.
        /// </summary>
        private void Insert(Account account)
        {
            _db.ExecuteNonQuery(@"
INSERT INTO tbl_config (
    tUserName,
    tPassword,
    tAccSpace,
    bEmailReportsToBeSent, 
    tEmailAddressToSendReportsTo, 
    numCachingLevel, 
    bFirstLaunchBackupWizard, 
    lastBackupTime,
    exchangeUser,
    exchangePassword,
    privateKey,
    intlCacheFloorThresholdInMB,
    intlCacheCeilingThresholdInMB,
    isLocalBackupOn,
    localBackupDestinationFolder,
    SID) 
VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
               account.Login,
               GetPasswordEnc(account),
               account.AccountSize,
               account.SendEmailReport,
               account.Email,
               account.CacheLevel,
               account.IsFirstAppLaunch,
               account.LastBackupTime,
               account.ExchangeUser,
               account.ExchangePasswordEnc,
               account.SecurityType == SecurityType.UltrasafeMax ? account.PassPhraseEncrypted : null,
               account.IntlCacheFloorThresholdInMb,
               account.IntlCacheCeilingThresholdInMb,
               account.IsLocalBackupOn,
               account.LocalBackupDestinationFolder,
               account.SID
                );

            // Published only after the INSERT, so listeners hear of an account once, when Save
            // finds no existing row.
            CaliburnExt.PublishOnCurrentThread(new NewAccountCreatedMessage(account.Login));
        }

        public void SetAccountSpace(long accountSize, string login)
        {
            _db.ExecuteNonQuery("UPDATE tbl_config SET tAccSpace = ? WHERE tUsername = ?", accountSize, login);
        }

        /// <summary>
        /// True when any Exchange backup-set row exists for the login; the next method does the
        /// same for the MS SQL table.
        /// </summary>
        public bool HasConfiguredExchangeBackupset(string login)
        {
            return _db.ExecuteScalar<long>("SELECT COUNT(*) FROM tbl_protectExchangeDb WHERE tUsername = ?", login) > 0;
        }

        public bool HasConfiguredMsSqlBackupset(string login)
        {
            return _db.ExecuteScalar<long>("SELECT COUNT(*) from tbl_protectMsSqlDb WHERE tUsername = ?", login) > 0;
        }
    }
}
