/*
 * Hands out signed GCP upload URLs one at a time, keeping regular and resumable URLs in separate
 * queues of packs fetched from the backup server. Each pack holds one server response. Get takes a
 * pack off its queue, drops stale or empty ones, fetches a new pack when none is left, takes one
 * URL, and puts the pack back only if URLs remain. Because a pack is off the queue while Get uses
 * it, its plain Queue is touched by one thread at a time within Get.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Plugins.Uploader.Core.Transfer;

namespace VALSAFEN.Plugins.Uploader.GCPCloud.Transfer
{
    public class DirectUrlProvider : IDirectUrlProvider
    {
        /// <summary>
        /// Packs older than this, counted from when the pack was created, are discarded unread.
        /// </summary>
        private const int UrlLifeTimeLimitMs = 1_000 * 60 * 60; // 1 hour URL lifetime limit
        private const int QueryBy = 100; // 100 urls

        private readonly ConcurrentQueue<SignedUrlsPack> _regularCache = new ConcurrentQueue<SignedUrlsPack>();
        private readonly ConcurrentQueue<SignedUrlsPack> _resumableCache = new ConcurrentQueue<SignedUrlsPack>();

        private IBackupSession Session { get; }
        private IBackupServer BackupServer => Session.BackupServer;
        private WebExecutor TerminationToken => (WebExecutor)Session.BackupTerminationToken;

        public DirectUrlProvider(IBackupSession session)
        {
            Session = session;
        }

        public UploadFileInfoExt GetRegular()
        {
            return Get(_regularCache, UploadUrlType.Regular);
        }

        public UploadFileInfoExt GetResumable()
        {
            return Get(_resumableCache, UploadUrlType.Resumable);
        }

        private UploadFileInfoExt Get(ConcurrentQueue<SignedUrlsPack> cache, UploadUrlType urlType)
        {
            SignedUrlsPack UpdateCache()
            {
                var response = BackupServer.GetDirectUploadUrls(QueryBy, urlType, TerminationToken);
                return new SignedUrlsPack(response.Files.Select(item => new UploadFileInfoExt(item, response.PhysicalPath)));
            }

            // Loops while the packs coming off the queue are empty or over an hour old, dropping
            // each one. It stops on a fresh pack, or with set null once the queue is empty.
            SignedUrlsPack set;
            while (cache.TryDequeue(out set) && (!set.Any() || set.AgeSw.ElapsedMilliseconds > UrlLifeTimeLimitMs));  // looking for fresh url set

            // A server response with no files gives an empty pack, and the Dequeue below then
            // throws InvalidOperationException.
            set ??= UpdateCache(); // if cache is empty do the request to the backup server

            var result = set.Dequeue(); // do stuff with urls

            if (set.Any()) cache.Enqueue(set); // return set to the cache for re-usage

            return result;
        }
    }

    public class GcpCloudFile : CloudFileBase
    {
        public GcpCloudFile(DataUnit localFile, string cloudFileName, string uploadPhysicalPath, VALSAFEN.Client.Core.Secure.IEncKey encKey, BackupType backupType)
            : base(localFile, cloudFileName, uploadPhysicalPath, encKey, backupType)
        {
        }
    }

    public class SignedUrlsPack
    {
        private Queue<UploadFileInfoExt> Cache { get; }
        public Stopwatch AgeSw { get; } = Stopwatch.StartNew();

        public SignedUrlsPack(IEnumerable<UploadFileInfoExt> urls)
        {
            Cache = new Queue<UploadFileInfoExt>(urls);
        }

        public UploadFileInfoExt Dequeue()
        {
            return Cache.Dequeue();
        }

        public bool Any()
        {
            return Cache.Any();
        }
    }
}
