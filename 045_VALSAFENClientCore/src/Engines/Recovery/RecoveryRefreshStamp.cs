using System;
using System.Globalization;
using System.IO;
using System.Security.Principal;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Tools;

namespace VALSAFEN.Client.Core.Engines.Recovery
{
    /// <summary>
    /// The marker of a synchronised recovery — a file placed next to the recovery DB of the account that holds
    /// the UTC time of the last synchronisation as round-trip text.
    /// </summary>
    public static class RecoveryRefreshStamp
    {
        private const string Extension = ".refreshed";

        /// <summary>The path of the marker of the account.</summary>
        public static string PathFor(string login)
        {
            Guard.AgainstNullOrEmpty(login, nameof(login));

            // The marker is the recovery DB file path with ".refreshed" appended, so it sits next
            // to that DB.
            return new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder) { UserName = login }
                .RecoverDbFilePath + Extension;
        }

        /// <summary>
        /// The moment of the last synchronisation — or <c>null</c> when the marker is missing, unreadable
        /// or holds no valid time.
        /// </summary>
        public static DateTime? TryRead(string login)
        {
            try
            {
                var path = PathFor(login);

                if (File.Exists(path) == false)
                {
                    return null;
                }

                // The text is taken as UTC when it carries no zone and is converted to UTC
                // otherwise, so comparisons across runs match the round-trip "O" form WriteNow
                // writes.
                return DateTime.TryParse(
                    File.ReadAllText(path),
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                    out var utc)
                    ? utc
                    : (DateTime?)null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        /// <summary>
        /// Stamps the synchronisation of the account as done now.
        /// </summary>
        /// <remarks>
        /// The file is then given full access for the built-in users. Best effort: any failure is ignored.
        /// </remarks>
        public static void WriteNow(string login)
        {
            try
            {
                var path = PathFor(login);
                // The time is written first and access is set after; if setting access fails, the
                // stamp is already written.
                File.WriteAllText(path, DateTime.UtcNow.ToString("O", CultureInfo.InvariantCulture));
                AccessControl.SetFullAccessToFile(path, WellKnownSidType.BuiltinUsersSid);
            }
            catch (Exception)
            {
                // Best effort.
            }
        }
    }
}
