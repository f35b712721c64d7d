/*
 * Caches temporary AWS credentials fetched from the backup server, and hands out copies of them
 * along with sequential upload file names tied to the credentials' session. Each public member
 * takes the same lock before touching the cache. GetCredentials and GetNextServerFileName first
 * refresh the credentials when none are cached or they are within RefreshThreshold of expiry, then
 * read the cache. A refresh passes the previous session id to the server and resets the file
 * counter whenever the returned session id differs. Invalidate keeps the location fields but
 * forces the next call to refresh.
 */
using System;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    public sealed class AwsTemporaryCredentialsProvider : IAwsTemporaryCredentialsProvider
    {
        /// <summary>
        /// Credentials expiring within this window count as stale, so a refresh happens before
        /// uploads can run into an expired token.
        /// </summary>
        internal static readonly TimeSpan RefreshThreshold = TimeSpan.FromMinutes(15);
        private readonly IBackupServer _backupServer;
        private readonly Func<WebExecutor> _executorProvider;
        private AwsTemporaryCredentialsInfo _credentials;
        private readonly object _sync = new object();
        /// <summary>
        /// Next hex suffix for GetNextServerFileName; reset to 1 in EnsureCredentials whenever the
        /// session id changes.
        /// </summary>
        private ulong _nextServerFileSequence = 1;

        public AwsTemporaryCredentialsProvider(
            IBackupServer backupServer,
            Func<WebExecutor> executorProvider)
        {
            _backupServer = backupServer ?? throw new ArgumentNullException(nameof(backupServer));
            _executorProvider = executorProvider ?? throw new ArgumentNullException(nameof(executorProvider));
        }

        public AwsTemporaryCredentialsInfo GetCredentials()
        {
            lock (_sync)
            {
                EnsureCredentials(DateTime.UtcNow);
                // Returns a field-by-field copy, so callers cannot alter the cached instance that
                // later calls rely on.
                return Clone(_credentials);
            }
        }

        public string GetNextServerFileName()
        {
            lock (_sync)
            {
                EnsureCredentials(DateTime.UtcNow);
                var uploadSessionId = _credentials.SessionId;
                // The name before the extension is 32 characters: the session id, then the counter
                // in hex, left-padded with zeros. For example, a 24-character id leaves 8 digits,
                // so sequence 10 becomes "0000000a". An id of 32 or more characters leaves no
                // room, and even sequence 1 throws.
                var fileSequenceLength = 32 - uploadSessionId.Length;
                var fileSequence = _nextServerFileSequence.ToString("x");
                if (fileSequence.Length > fileSequenceLength)
                {
                    throw new InvalidOperationException(
                        "AWS upload file sequence exceeded the available GUID suffix length.");
                }

                // Incremented only after the length check, so a call that throws does not use up a
                // number.
                _nextServerFileSequence++;
                return uploadSessionId + fileSequence.PadLeft(fileSequenceLength, '0') + ".zip.aes256";
            }
        }

        public void Invalidate()
        {
            lock (_sync)
            {
                if (_credentials == null)
                    return;

                // ExpirationUtc set to MinValue makes ShouldRefresh true on the next call.
                // SessionId is kept so the refresh can hand it back to the server, and the secret
                // fields are dropped.
                _credentials = new AwsTemporaryCredentialsInfo
                {
                    BucketName = _credentials.BucketName,
                    UploadPhysicalPath = _credentials.UploadPhysicalPath,
                    Region = _credentials.Region,
                    ObjectKeyPrefix = _credentials.ObjectKeyPrefix,
                    SessionId = _credentials.SessionId,
                    ExpirationUtc = DateTime.MinValue,
                };
            }
        }

        public static bool ShouldRefresh(AwsTemporaryCredentialsInfo credentials, DateTime nowUtc)
        {
            if (credentials == null)
                return true;

            // Example: expiry 12:10 and now 12:00 gives 12:00 + 15 min = 12:15 >= 12:10, so a
            // refresh is needed.
            return credentials.ExpirationUtc <= nowUtc.Add(RefreshThreshold);
        }

        private void EnsureCredentials(DateTime nowUtc)
        {
            if (!ShouldRefresh(_credentials, nowUtc))
                return;

            var existingSessionId = _credentials?.SessionId;
            _credentials = Clone(_backupServer.GetAwsTemporaryCredentials(
                _executorProvider(),
                existingSessionId));
            // Ordinal comparison; a null-to-value change also counts as a new session, which
            // restarts numbering at 1.
            if (!string.Equals(existingSessionId, _credentials?.SessionId, StringComparison.Ordinal))
                _nextServerFileSequence = 1;
        }

        private static AwsTemporaryCredentialsInfo Clone(AwsTemporaryCredentialsInfo credentials)
        {
            if (credentials == null)
                return null;

            return new AwsTemporaryCredentialsInfo
            {
                BucketName = credentials.BucketName,
                UploadPhysicalPath = credentials.UploadPhysicalPath,
                Region = credentials.Region,
                ObjectKeyPrefix = credentials.ObjectKeyPrefix,
                SessionId = credentials.SessionId,
                AccessKeyId = credentials.AccessKeyId,
                SecretAccessKey = credentials.SecretAccessKey,
                SessionToken = credentials.SessionToken,
                ExpirationUtc = credentials.ExpirationUtc,
            };
        }
    }
}
