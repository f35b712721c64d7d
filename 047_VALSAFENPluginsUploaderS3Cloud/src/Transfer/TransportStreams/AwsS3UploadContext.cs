using System;
using System.Runtime.CompilerServices;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Settings;

namespace VALSAFEN.Plugins.Uploader.S3Cloud.Transfer.TransportStreams
{
    /// <summary>
    /// Where and with which keys one file goes to AWS: the temporary credentials the backup server
    /// gives the session (bucket, key prefix, region), renewed when they near their expiry or the
    /// storage refuses them as expired.
    /// </summary>
    public sealed class AwsS3UploadContext
    {
        private static readonly ConditionalWeakTable<IBackupSession, IAwsTemporaryCredentialsProvider> Providers =
            new ConditionalWeakTable<IBackupSession, IAwsTemporaryCredentialsProvider>();

        private readonly IAwsTemporaryCredentialsProvider _credentialsProvider;

        public AwsS3UploadContext(IBackupSession session, string serverFileName)
        {
            Guard.AgainstNull(session, nameof(session));
            _credentialsProvider = Providers.GetValue(session,
                s => new AwsTemporaryCredentialsProvider(s.BackupServer, () => (WebExecutor)s.BackupTerminationToken));
            var credentials = _credentialsProvider.GetCredentials();
            BucketName = credentials.BucketName;
            ObjectKey = credentials.ObjectKeyPrefix + Guard.AgainstNullOrEmpty(serverFileName, nameof(serverFileName));
        }

        public string BucketName { get; }

        public string ObjectKey { get; }

        /// <summary>
        /// Runs the call with a client on the current credentials; a call refused for expired
        /// credentials runs once more on fresh ones.
        /// </summary>
        public T Execute<T>(Func<IAmazonS3, T> call)
        {
            try
            {
                return ExecuteOnce(call);
            }
            catch (AmazonS3Exception e) when (e.ErrorCode == "ExpiredToken")
            {
                _credentialsProvider.Invalidate();
                return ExecuteOnce(call);
            }
        }

        private T ExecuteOnce<T>(Func<IAmazonS3, T> call)
        {
            var credentials = _credentialsProvider.GetCredentials();
            var config = new AmazonS3Config();
            if (string.IsNullOrEmpty(ApplicationSettings.AwsS3ServiceUrl))
            {
                config.RegionEndpoint = RegionEndpoint.GetBySystemName(credentials.Region);
            }
            else
            {
                config.ServiceURL = ApplicationSettings.AwsS3ServiceUrl;
                config.ForcePathStyle = true;
            }

            using (var client = new AmazonS3Client(new SessionAWSCredentials(credentials.AccessKeyId, credentials.SecretAccessKey, credentials.SessionToken), config))
            {
                return call(client);
            }
        }
    }
}
