using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using DorbeVex.Client.Library.Core.Throttling;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Engines.Backup;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;
using VALSAFEN.Plugins.Uploader.Core.Transfer;
using VALSAFEN.Plugins.Uploader.Core.Transfer.Calculators;
using VALSAFEN.Plugins.Uploader.Core.Transfer.ChunkedStream;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer;
using VALSAFEN.Plugins.Uploader.GCPCloud.Transfer.TransportStreams;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using VALSAFEN.SharedEverywhere;
using VALSAFEN.Stubs.ServerStandIn;
using ICancellation = VALSAFEN.Client.Core.ICancellation;
using Xunit;

namespace VALSAFEN.Tests
{
    // The cloud upload plug-ins (046 core, 047 S3, 062 GCP, 063 EllaRix): the checksum,
    // target-stream and chunk-size rules of the 046 core.
    public class CloudPluginTests
    {
        private sealed class CheckedStream : HashStream
        {
            public CheckedStream(Stream target) : base(new UploadFileInfoExt(null, "path"), target) { }

            public override void ValidateTransportHash() { }
        }

        // The zip checker keeps the tail of what a copy loop writes through one reused array.
        [Fact]
        public void ZipCheckerKeepsTheTailWrittenThroughAReusedArray()
        {
            var data = Enumerable.Range(0, 1500).Select(i => (byte)(i % 251)).ToArray();
            var checker = new VALSAFEN.Client.Core.Tools.ZipCheckerStream();
            var source = new MemoryStream(data);
            var buffer = new byte[600];
            int read;
            while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                checker.Write(buffer, 0, read);
            Assert.Equal(data.Skip(1500 - 1024).ToArray(), checker.ToArray());
        }

        // The CRC32 covers exactly the bytes handed on to the target, also when a write starts
        // inside its buffer.
        [Fact]
        public void HashStreamHashesOnlyTheWrittenSlice()
        {
            var target = new MemoryStream();
            var stream = new CheckedStream(target);
            var data = Encoding.ASCII.GetBytes("xx123456789yy");

            stream.Write(data, 2, 9);

            Assert.Equal("123456789", Encoding.ASCII.GetString(target.ToArray()));
            Assert.Equal(unchecked((int)0xCBF43926), stream.GetFinalCrc32());
            Assert.Equal(9, stream.TotalWritten);
        }

        // An upload stream writes only once its target is set, and its target is set once.
        [Fact]
        public void UploadStreamNeedsOneTargetStream()
        {
            var stream = new DelegatingUploadStream(new UploadFileInfoExt(null, "path"));

            Assert.Throws<TargetStreamNotSetException>(() => stream.Write(new byte[1], 0, 1));
            stream.SetTargetStream(new MemoryStream());
            stream.Write(new byte[3], 0, 3);
            Assert.Throws<TargetStreamAlreadySetException>(() => stream.SetTargetStream(new MemoryStream()));
            Assert.Equal(3, stream.TotalWritten);
        }

        private sealed class NoThrottle : IThrottler
        {
            public void Throttle(long bytes) { }
            public void ApplySettings(IThrottlerSettings throttlerSettings) { }
            public bool IsSwitchedOn() => false;
            public IThrottlerSettings Settings => null;
            public void Dispose() { }
        }

        private sealed class TwoBuffersLimit : IUploadSizeLimitCalculator
        {
            public long UploadSizeLimit => 2 * 65536;
            public void Failed(long size) { }
            public void Succeeded(long size) { }
            public int GetUploadSizeLimitInBuffers(int bufferSize) => 2;
            public void Dispose() { }
        }

        // Stands for the storage side: keeps what each chunk carries.
        private sealed class CollectingStream : ChunkedStreamBase
        {
            public readonly MemoryStream Received = new MemoryStream();
            public readonly List<bool> LastFlags = new List<bool>();
            public bool Accept = true;

            public CollectingStream(DataBufferFactory factory)
                : base(new UploadFileInfoExt(null, "path"), factory, new NoThrottle(), CancellationToken.None,
                    new ManualResetEventSlim(true), new TwoBuffersLimit()) { }

            public override void ValidateTransportHash() { }

            protected override bool SendNextChunk(DataChunk chunk, bool isLastChunk)
            {
                if (!Accept) return false;
                foreach (var item in chunk.ReadAll()) Received.Write(item.Data, 0, item.Length);
                IncrementWritten(chunk.Size);
                LastFlags.Add(isLastChunk);
                return true;
            }
        }

        // Full chunks go out while writing and the rest as the last chunk on Close: the storage
        // gets every byte in order, and the CRC32 covers them all.
        [Fact]
        public void ChunkedStreamSendsFullChunksThenTheLastOnClose()
        {
            var factory = new DataBufferFactory(65536);
            var stream = new CollectingStream(factory);
            var data = Enumerable.Range(0, 300000).Select(i => (byte)(i * 7)).ToArray();

            stream.Write(data, 0, 100000);
            stream.Write(data, 100000, 200000);
            Assert.Equal(new[] { false, false }, stream.LastFlags);
            stream.Close();

            Assert.Equal(new[] { false, false, true }, stream.LastFlags);
            Assert.Equal(data, stream.Received.ToArray());
            var crc = new CRC32();
            crc.ContinueCrc(data, 0, data.Length);
            Assert.Equal(crc.Crc32, stream.GetFinalCrc32());
        }

        // A chunk the storage does not take ends the upload: it has to start again.
        [Fact]
        public void ChunkedStreamFailsWhenAChunkIsRefused()
        {
            var stream = new CollectingStream(new DataBufferFactory(65536)) { Accept = false };

            Assert.Throws<ResumableUploadFailedException>(() => stream.Write(new byte[200000], 0, 200000));
        }

        private static long Recalculated(long startWith, params (int count, bool success, long size)[] events)
        {
            using (var calculator = new UploadSizeLimitCalculator(5000, 600000, 300000, (int)startWith))
            {
                foreach (var e in events)
                    for (int i = 0; i < e.count; i++)
                        if (e.success) calculator.Succeeded(e.size); else calculator.Failed(e.size);
                calculator.Recalc();
                return calculator.UploadSizeLimit;
            }
        }

        // The chunk-size limit moves between the 256 KiB steps by the success rate of recent uploads:
        // up one step after clean uploads at the top size, down one step when no size goes well, to
        // the largest size that goes well otherwise, and not at all on a thin sample.
        [Fact]
        public void UploadSizeLimitFollowsTheSuccessRates()
        {
            const long kb256 = UploadSizeLimitCalculator.BufferSize;

            Assert.Equal(2 * kb256, Recalculated(kb256, (10, true, 200 * 1024)));
            Assert.Equal(2 * kb256, Recalculated(4 * kb256, (10, false, 4 * kb256)));
            Assert.Equal(2 * kb256, Recalculated(8 * kb256, (9, true, 300 * 1024), (1, false, 300 * 1024), (5, false, 8 * kb256)));
            Assert.Equal(8 * kb256, Recalculated(8 * kb256, (1, true, 300 * 1024), (9, false, 8 * kb256)));
            Assert.Equal(4 * kb256, Recalculated(4 * kb256));
        }

        // Answers the members a test names, for the session interfaces that are too wide to write
        // out; any other member throws.
        private sealed class Answers : RealProxy
        {
            private readonly Dictionary<string, object> _values;

            private Answers(Type type, Dictionary<string, object> values) : base(type) { _values = values; }

            public static T Of<T>(params (string Name, object Value)[] values)
            {
                return (T)new Answers(typeof(T), values.ToDictionary(v => v.Name, v => v.Value)).GetTransparentProxy();
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                var name = call.MethodName.StartsWith("get_") ? call.MethodName.Substring(4) : call.MethodName;
                if (!_values.TryGetValue(name, out var value))
                    return new ReturnMessage(new NotSupportedException(name), call);
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }

        private static ICancellation NotCanceled()
        {
            return Answers.Of<ICancellation>(("IsCanceled", false), ("ThrowIfCancellationRequested", null));
        }

        private sealed class AesKey : IEncKey
        {
            private readonly Aes _aes = Aes.Create();
            public string GetSecretHash() => string.Empty;
            public SecureString GetSecret(WebExecutor executor) => throw new NotSupportedException();
            public ICryptoTransform GetEncryptor(WebExecutor executor) => _aes.CreateEncryptor();
            public ICryptoTransform GetDecryptor(WebExecutor executor) => _aes.CreateDecryptor();
        }

        // With the shared cache on, the zipped and encrypted upload is written to the cloud and to a
        // temp file at once; the copy moves under the account and content hash when the server
        // confirms the file, and is dropped when it does not.
        [Fact]
        public void SharedCacheKeepsTheUploadOnlyWhenProtected()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N")));
            try
            {
                File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "contents of a");
                var unit = new BackupsetFolder(dir.FullName).Enumerate().Single();
                unit.Fingerprint = new Fingerprint(unit, 13, "hash1", DateTime.UtcNow);
                var settings = new SharedCacheSettings { Enabled = true, CreatePath = true,
                    CachePath = Path.Combine(dir.FullName, "cache"), TempPath = Path.Combine(dir.FullName, "tmp") };
                var factory = new UploadCombinedStreamFactory(null, settings);
                var cached = Path.Combine(settings.CachePath, "erin", "hash1");

                foreach (var isProtected in new[] { false, true })
                {
                    var cloud = new MemoryStream();
                    var target = new DelegatingUploadStream(new UploadFileInfoExt(null, "path"));
                    target.SetTargetStream(cloud);
                    var upload = factory.CreateUploadStream(new Account("erin"), unit, "abc.dat", new ZipLevelResolver(), new AesKey(), target, 13, NotCanceled());
                    var data = File.ReadAllBytes(Path.Combine(dir.FullName, "a.txt"));
                    upload.GetUploadStream().Write(data, 0, data.Length);
                    upload.Dispose();
                    upload.ProtectCompleted(isProtected);

                    Assert.Empty(Directory.GetFiles(settings.TempPath));
                    Assert.Equal(isProtected, File.Exists(cached));
                    if (isProtected) Assert.Equal(cloud.ToArray(), File.ReadAllBytes(cached));
                }
            }
            finally
            {
                dir.Delete(true);
            }
        }

        // The client creates the cloud of the account's storage type from the plug-in dll that
        // names it in the output folder; a storage type no plug-in serves is refused.
        [Fact]
        public void CloudFactoriesCreateTheCloudOfTheAccountsStorageType()
        {
            var account = new Account("dave") { StorageType = StorageType.GCP };
            var session = Answers.Of<IBackupSession>(("Account", account), ("SessionCancellation", NotCanceled()),
                ("Batcher", Answers.Of<IBatcher>(("Ceiling", 1L << 20))));
            var metaData = Answers.Of<IMetaDataCloud>();

            var cloud = CloudFactories.Create(session, metaData);

            Assert.Equal("VALSAFEN.Plugins.Uploader.GCPCloud.GcpCloud", cloud.GetType().FullName);
            Assert.Equal("VALSAFEN.Cloud.GCP.dll", Path.GetFileName(cloud.GetType().Assembly.Location));
            Assert.Same(session, cloud.Session);
            account.StorageType = (StorageType)99;
            Assert.Throws<VALSAFENException>(() => CloudFactories.Create(session, metaData));
        }

        // A backup's files go through the GCP plug-in that the client loads for the account: each
        // file is zipped and encrypted to a signed URL of the storage and confirmed to the backup
        // server, which then holds a version whose stored file is that upload.
        [Fact]
        public void GcpPlugInLoadedByTheClientBacksUpAFile()
        {
            BacksUpAFileThroughThePlugIn(StorageType.GCP, "VALSAFEN.Cloud.GCP.dll");
        }

        // The same through the S3 plug-in for a Wasabi account: the file is PUT to the signed URL
        // and its MD5 checked against the storage's ETag.
        [Fact]
        public void S3PlugInLoadedByTheClientBacksUpAFileToWasabi()
        {
            BacksUpAFileThroughThePlugIn(StorageType.Wasabi, "VALSAFEN.Cloud.S3.dll");
        }

        // And for an AWS account: the S3 plug-in puts the object with the AWS SDK, on the temporary
        // keys and bucket the backup server gives, to the endpoint the settings name (the stand-in).
        [Fact]
        public void S3PlugInLoadedByTheClientBacksUpAFileToAws()
        {
            BacksUpAFileThroughThePlugIn(StorageType.AWS, "VALSAFEN.Cloud.S3.dll", new Uri(ApplicationSettings.AwsS3ServiceUrl).Port);
        }

        // And through the EllaRix plug-in for an account on the vendor's own cloud (EVSATO): the file
        // goes in packets to a file in the backup server's upload folder on the upload server,
        // each packet checked against the length and CRC32 the server then holds.
        [Fact]
        public void EllaRixPlugInLoadedByTheClientBacksUpAFile()
        {
            BacksUpAFileThroughThePlugIn(StorageType.EVSATO, "VALSAFEN.Cloud.EllaRix.dll");
        }

        private static void BacksUpAFileThroughThePlugIn(StorageType storageType, string plugIn, int blobPort = 0)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cloudjob-" + Guid.NewGuid().ToString("N"));
            var dir = Directory.CreateDirectory(Path.Combine(folder, "data"));
            using (var standIn = new StandIn(Path.Combine(folder, "server"), blobPort: blobPort))
            {
                standIn.Start();
                standIn.CreateAccount("frank", "secret1", "Frank", "frank@example.test", false, false);
                var account = new Account("frank", "secret1") { StorageType = storageType };
                account.Credentials.AuthToken = standIn.Store.Find("frank").Token;
                var uploadHost = storageType == StorageType.EVSATO ? new Uri(standIn.RestransferUrl).Authority : standIn.BackupHost;
                var binding = new WebBinding(standIn.BaseUrl, standIn.BackupHost, uploadHost, null, null, false);
                WS.Binding = binding;
                account.BackupServer = new BackupServer(account, "test", binding);
                var bus = new EventBus();
                var uploaded = new List<FileUploadedArgs>();
                bus.Event<FileUploaded>().Subscribe(a => uploaded.Add(a));
                var session = Answers.Of<IBackupSession>(("Account", account), ("BackupServer", account.BackupServer),
                    ("BackupTerminationToken", CancellationToken.None), ("SessionCancellation", NotCanceled()),
                    ("Throttler", new NoThrottle()), ("Bus", bus), ("Batcher", new DorbeVex.ObraLio.Transfer.ExponentialGrowthBatcher(1L << 20)),
                    ("BackupType", DorbeVex.ObraLio.Contracts.BackupType.Backup), ("ProtectRepository", Answers.Of<IProtectRepository>(("Write", null))),
                    ("FileReader", Answers.Of<IFileReader>()), ("FingerprintCalculator", null));
                File.WriteAllText(Path.Combine(dir.FullName, "a.txt"), "contents of a");
                var unit = new BackupsetFolder(dir.FullName).Enumerate().Single();
                unit.Fingerprint = new Fingerprint(unit, unit.Size, "hash-a", DateTime.UtcNow);

                var cloud = CloudFactories.Create(session, Answers.Of<IMetaDataCloud>());

                Assert.Equal(plugIn, Path.GetFileName(cloud.GetType().Assembly.Location));
                Assert.True(cloud.Protect(new[] { unit.Fingerprint }, false));
                Assert.Equal(unit.Path(), uploaded.Single().Path);
                var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "a.txt").Versions.Single());
                Assert.True(new FileInfo(standIn.Store.BlobPath("frank", version.ServerFileName)).Length > 0);
            }
        }

        private static int FreePort()
        {
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            return port;
        }

        // A local storage on the port: each request gets the answer's headers and status, then is closed.
        private static HttpListener Serve(int port, Action<HttpListenerContext> answer)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch (Exception) { return; }
                    answer(context);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        // A connection that drops before the first part goes out; later requests go over HTTP.
        private sealed class DropFirstRequest : IWebRequestCreate
        {
            private int _created;

            public WebRequest Create(Uri uri)
            {
                if (_created++ == 0) throw new WebException("dropped", WebExceptionStatus.SendFailure);
                return WebRequest.Create("http" + uri.AbsoluteUri.Substring(uri.Scheme.Length));
            }
        }

        // After a dropped send the GCP resumable upload resends the chunk in smaller parts; a part
        // the storage refuses ends the upload, and no later part goes out in the refused range.
        [Fact]
        public void GcpResumableUploadStopsAtARefusedPart()
        {
            int port = FreePort();
            WebRequest.RegisterPrefix("gcpdrop:", new DropFirstRequest());
            var ranges = new List<string>();
            var listener = Serve(port, context =>
            {
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                if (context.Request.HttpMethod == "POST")
                    context.Response.Headers["Location"] = "gcpdrop://127.0.0.1:" + port + "/up";
                else if (ranges.Count == 0)
                    context.Response.StatusCode = 503;
                else
                    using (var md5 = MD5.Create())
                        context.Response.Headers["x-goog-hash"] = "md5=" + Convert.ToBase64String(md5.ComputeHash(body.ToArray()));
                if (context.Request.HttpMethod == "PUT") ranges.Add(context.Request.Headers["Content-Range"]);
            });
            var factory = new DataBufferFactory(256 * 1024);
            var session = Answers.Of<IBackupSession>(("Throttler", new NoThrottle()), ("SessionCancellation", NotCanceled()),
                ("BackupTerminationToken", CancellationToken.None), ("Bus", new EventBus()));
            var stream = new GcpTransportStreamResumable(new UploadFileInfoExt(new UploadFileInfo { UploadUrl = "http://127.0.0.1:" + port + "/start" }, "path"),
                factory, new TwoBuffersLimit(), session, CancellationToken.None, new ManualResetEventSlim(true));
            try
            {
                Assert.Throws<ResumableUploadFailedException>(() => stream.Write(new byte[512 * 1024], 0, 512 * 1024));
                Assert.Equal(new[] { "bytes 0-262143/*" }, ranges);
            }
            finally
            {
                listener.Close();
            }
        }

        // Two files go one after the other to GCP resumable uploads on one host, each in two chunks;
        // every answer gives its connection back, so the second file does not wait at the host's
        // connection limit.
        [Fact]
        public void GcpResumableUploadsOfTwoFilesToOneHostDoNotStall()
        {
            int port = FreePort();
            var received = new MemoryStream();
            var listener = Serve(port, context =>
            {
                if (context.Request.HttpMethod == "POST")
                {
                    received.SetLength(0);
                    context.Response.Headers["Location"] = "http://127.0.0.1:" + port + "/up";
                }
                context.Request.InputStream.CopyTo(received);
                if (context.Request.HttpMethod == "PUT")
                    using (var md5 = MD5.Create())
                        context.Response.Headers["x-goog-hash"] = "md5=" + Convert.ToBase64String(md5.ComputeHash(received.ToArray()));
            });
            var session = Answers.Of<IBackupSession>(("Throttler", new NoThrottle()), ("SessionCancellation", NotCanceled()),
                ("BackupTerminationToken", CancellationToken.None), ("Bus", new EventBus()));
            try
            {
                var upload = System.Threading.Tasks.Task.Run(() =>
                {
                    for (var file = 0; file < 2; file++)
                    {
                        var stream = new GcpTransportStreamResumable(new UploadFileInfoExt(new UploadFileInfo { UploadUrl = "http://127.0.0.1:" + port + "/start" }, "path"),
                            new DataBufferFactory(256 * 1024), new TwoBuffersLimit(), session, CancellationToken.None, new ManualResetEventSlim(true));
                        stream.Write(new byte[2 * 512 * 1024], 0, 2 * 512 * 1024);
                        Assert.Equal(2 * 512 * 1024, stream.TotalWritten);
                    }
                });
                Assert.True(upload.Wait(TimeSpan.FromSeconds(30)));
            }
            finally
            {
                listener.Close();
            }
        }

        // Two backups in one process upload through the GCP plug-in at once, and one of them ends:
        // disposing its cloud leaves the plug-in's shared buffers whole for the other's chunks.
        [Fact]
        public void GcpCloudDisposedWhileAnotherUploadsLeavesTheSharedBuffersWhole()
        {
            var session = Answers.Of<IBackupSession>(("SessionCancellation", NotCanceled()),
                ("Batcher", Answers.Of<IBatcher>(("Ceiling", 1L << 20))));
            var data = new byte[256 * 1024];
            var stop = DateTime.UtcNow.AddSeconds(2);
            var otherUpload = System.Threading.Tasks.Task.Run(() =>
            {
                while (DateTime.UtcNow < stop)
                {
                    var chunk = new DataChunk(VALSAFEN.Plugins.Uploader.GCPCloud.GcpCloud.DataBufferFactory, new TwoBuffersLimit());
                    chunk.Write(data, 0, data.Length);
                    Assert.Equal(data.Length, chunk.Size);
                    chunk.Dispose();
                }
            });
            while (!otherUpload.IsCompleted)
                new VALSAFEN.Plugins.Uploader.GCPCloud.GcpCloudFactory().Create(session, Answers.Of<IMetaDataCloud>()).Dispose();

            otherUpload.Wait();
        }
    }
}
