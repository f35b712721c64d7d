using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Reflection;
using System.Threading;
using System.Xml;
using DorbeVex.ObraLio;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Service;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Engine.FS;
using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;
using VALSAFEN.Client.Core.Engines.Backup.MidaBex;
using VALSAFEN.Client.Core.Engines.Backup.MSExchange;
using VALSAFEN.Client.Core.Engines.Backup.MSSql;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events;
using VALSAFEN.Client.Core.Helpers;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Upload;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The rest of 045's engine: the zipped, encrypted upload through UploaderService to the upload
    /// server's Restransfer page, with DeDupService before it (nothing in the first commit starts
    /// them, so the tests build them as their constructors ask); the local backup copy an online
    /// backup keeps; an Exchange request run by the agent; the MidaBex job watcher's report.
    /// </summary>
    public class CoreEngineRestTests
    {
        [Fact]
        public void UploaderServiceUploadsAFileInPiecesAndTheServerProtectsIt()
        {
            string folder = Path.Combine(Path.GetTempPath(), "uploader-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "big.bin");
            var content = new byte[40000];
            new Random(7).NextBytes(content);
            File.WriteAllBytes(file, content);
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = OnlineBackupTests.SignIn(standIn, "ulla", gcpUploads: false);
                try
                {
                    Account account = Global.Account;

                    var info = new FileInfo(file);
                    var queue = new BlockingCollection<FileEntryHash>();
                    queue.Add(new FileEntryHash(new FileEntry(file, info.Length, info.LastWriteTimeUtc, info.Attributes), null));
                    queue.CompleteAdding();
                    using (var executors = new Executors())
                    {
                        var uploader = new UploaderService(queue, account.GetEncKey(), new DotNetFileSystem(),
                            new ConstantSizeChunkDispenser(8192), account.BackupServer, new RestransferPage(standIn.RestransferUrl),
                            new FileProtector(account.BackupServer, executors), 1, 1, executors, new ConcurrentBag<FileEntryHash>());
                        var events = new Listener();
                        uploader.FileEvents.Subscribe(events);

                        uploader.Start(CancellationToken.None);
                        uploader.Finish();

                        Assert.Empty(events.Failed);
                        Assert.Equal(new[] { file }, events.Protected.ToArray());
                    }

                    var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "big.bin").Versions.Single());
                    long stored = new FileInfo(standIn.Store.BlobPath(login, version.ServerFileName)).Length;
                    Assert.True(stored > 8192 && stored % 16 == 0, "stored " + stored);
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        // Two files with the same contents go through de-duplication into the upload: the server
        // knows neither hash, so the first is uploaded and the second is held back until the first
        // is protected, then protected by its hash without a second upload.
        [Fact]
        public void DeDupServiceUploadsOneOfTwoEqualFilesAndProtectsTheOtherByHash()
        {
            string folder = Path.Combine(Path.GetTempPath(), "dedup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var content = new byte[40000];
            new Random(11).NextBytes(content);
            byte[] hash;
            using (var sha = SHA256.Create())
                hash = sha.ComputeHash(content);
            var hashes = new BlockingCollection<FileEntryHash>();
            foreach (var name in new[] { "first.bin", "second.bin" })
            {
                string file = Path.Combine(folder, name);
                File.WriteAllBytes(file, content);
                var info = new FileInfo(file);
                hashes.Add(new FileEntryHash(new FileEntry(file, info.Length, info.LastWriteTimeUtc, info.Attributes), hash));
            }
            hashes.CompleteAdding();

            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                OnlineBackupTests.SignIn(standIn, "dora", gcpUploads: false);
                try
                {
                    Account account = Global.Account;
                    using (var executors = new Executors())
                    {
                        var protector = new FileProtector(account.BackupServer, executors);
                        var dedup = new DeDupService(hashes, protector);
                        var uploader = new UploaderService(dedup.UploadHashesQueue, account.GetEncKey(), new DotNetFileSystem(),
                            new ConstantSizeChunkDispenser(8192), account.BackupServer, new RestransferPage(standIn.RestransferUrl),
                            protector, 1, 1, executors, new ConcurrentBag<FileEntryHash>());
                        var events = new Listener();
                        dedup.FileEvents.Subscribe(events);
                        uploader.FileEvents.Subscribe(dedup);
                        uploader.FileEvents.Subscribe(events);

                        uploader.Start(CancellationToken.None);
                        dedup.Start(executors.CreateExecutor());
                        uploader.Finish();

                        Assert.Empty(events.Failed);
                        Assert.Equal(new[] { "first.bin", "second.bin" }, events.Protected.Select(Path.GetFileName).OrderBy(n => n).ToArray());
                    }

                    var versions = standIn.Store.Read(d => d.Files.SelectMany(f => f.Versions).ToList());
                    Assert.Equal(2, versions.Count);
                    Assert.Single(versions.Select(v => v.ServerFileName).Distinct());
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        [Fact]
        public void OnlineBackupWithLocalBackupOnKeepsAZipCopyInTheLocalFolderThatRecoversTheFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "localcopy-" + Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(folder, "data"));
            var local = Directory.CreateDirectory(Path.Combine(folder, "local"));
            File.WriteAllText(Path.Combine(data.FullName, "a.txt"), "contents of a");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = OnlineBackupTests.SignIn(standIn, "lena", gcpUploads: true);
                // The account's local backup, as its options page saves it.
                Global.Account.IsLocalBackupOn = true;
                Global.Account.LocalBackupDestinationFolder = local.FullName;
                new AccountRepository(DB.Config()).Save(Global.Account);
                new BackupsetRepository().Insert(login, new[]
                {
                    new BackupsetRepositoryItem(data.FullName, BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, false)
                });

                var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
                BackupRequestQueue.ForgetStored();
                var agent = new Agent(new CrossHostContext(new EventBus(), callbacks), new OnlineBackupTests.OnMainsPower());
                agent.Initialize();
                try
                {
                    agent.NewBackupRequest(new Request
                    {
                        Id = Guid.NewGuid().ToString(),
                        BackupSessionId = Guid.NewGuid(),
                        Credo = new Credentials { Login = login, Password = "secret1" },
                        Type = BackupType.Online,
                        CallingProcessName = "tests"
                    });
                    Thread.Sleep(1000);
                    for (int i = 0; i < 60 && !agent.IsIdle(); i++)
                        Thread.Sleep(500);
                    Assert.True(agent.IsIdle());

                    // Read back through the account's local backup server, as a restore does.
                    string recovered = null;
                    var restore = Directory.CreateDirectory(Path.Combine(folder, "restore"));
                    new LocalBackupManager(Global.Account).TryExecute(server =>
                    {
                        var entry = server.ExecuteRecoveryDataReader(CancellationToken.None).Single();
                        Assert.True(server.TryGetArchiveData(entry.FilePath, out var archive));
                        server.RecoverFile(archive.ArchiveName, restore.FullName, CancellationToken.None);
                        recovered = File.ReadAllText(Path.Combine(restore.FullName, archive.ArchiveName));
                    }, throwException: true);
                    Assert.Equal("contents of a", recovered);
                }
                finally
                {
                    agent.Uninitialize();
                    ApplicationSettings.Reload();
                }
            }
        }

        // An Exchange request as the agent runs it: its engine hook (CreatePerformer) makes the
        // Exchange performer, whose run asks the VSS stand-in for the Exchange writer. This
        // machine has none, so the run ends with the writer's faulty state, which the agent
        // reports as the session's error. (The hook is private; the agent's queue calls it.)
        [Fact]
        public void ExchangeRequestRunsTheExchangePerformerUpToTheVssWriter()
        {
            string folder = Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = OnlineBackupTests.SignIn(standIn, "erik", gcpUploads: false);
                // The Exchange Management Console credentials, as the Exchange wizard saves them.
                Global.Account.ExchangeUser = @"CORP\admin";
                Global.Account.ExchangePassword = "exchange1";
                new AccountRepository(DB.Config()).Save(Global.Account);
                var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
                var agent = new Agent(new CrossHostContext(new EventBus(), callbacks), new OnlineBackupTests.OnMainsPower());
                try
                {
                    var request = new Request
                    {
                        Id = Guid.NewGuid().ToString(),
                        BackupSessionId = Guid.NewGuid(),
                        Credo = new Credentials { Login = login, Password = "secret1" },
                        Type = BackupType.Exchange,
                        CallingProcessName = "tests"
                    };
                    var args = new object[] { request, new EmptyCancellation(), null };
                    typeof(Agent).GetMethod("CreatePerformer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(agent, args);

                    var performer = Assert.IsType<Agent.SessionPerformer>(args[2]);
                    Assert.IsType<MSExchangeBackupPerformer>(performer.Engine);
                    var error = Assert.ThrowsAny<Exception>(() => performer.RunBackup());
                    Assert.Contains("Microsoft Exchange Writer", error.Message);

                    // A SQL Server request gets the SQL performer from the same hook.
                    request.Type = BackupType.MsSql;
                    args = new object[] { request, new EmptyCancellation(), null };
                    typeof(Agent).GetMethod("CreatePerformer", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(agent, args);
                    Assert.IsType<MSSqlBackupPerformer>(((Agent.SessionPerformer)args[2]).Engine);
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        [Theory]
        [InlineData(MidaBexJobStatus.Completed, null)]
        [InlineData(MidaBexJobStatus.Failed, "Backup Job Failed")]
        [InlineData((MidaBexJobStatus)99, "Unknown status")]
        public void MidaBexJobWatcherReportsTheJobsEnd(MidaBexJobStatus status, string failure)
        {
            var account = new Account("mida");
            var job = new MidaBexJob(Guid.NewGuid(), "nightly", new[] { "C:" });
            job.AddImageName("C_VOL-b001.spf");
            using (var watcher = new MidaBexJobWatcher(job, account))
            {
                BackupCompletedArgs completed = null;
                int progress = 0;
                watcher.EventBus.Event<BackupCompleted>().Subscribe(a => completed = a);
                watcher.EventBus.Event<ProgressPercent>().Subscribe(p => progress = p);

                job.Status = status;
                watcher.BackupCompleted();

                Assert.True(watcher.IsCompleted);
                Assert.Equal(BackupType.MidaBexBackup, completed.Type);
                Assert.Equal(failure, completed.Error?.Message);
                Assert.Equal(failure == null ? 100 : 0, progress);
            }
        }

        // The client signed in to a new account of the stand-in, its server addresses pointing
        // there (another stand-in may hold the configured port); with gcpUploads its files go
        // through the GCP plug-in. A new login each run: the client's databases outlive the run.
        // The upload server's address as IRestransfer gives it to the server files it makes.
        private sealed class RestransferPage : IRestransfer
        {
            public RestransferPage(string url)
            {
                UploadUri = new Uri(url);
            }

            public string UserName => null;

            public Uri UploadUri { get; }

            public IWebProxy WebProxy { get; set; }

            public HttpWebRequest New() => (HttpWebRequest)WebRequest.Create(UploadUri);

            public RestransferFile NewDestinationFile(string serverFilePath) => new RestransferFile(this, serverFilePath);
        }

        // Executors with the default limits over one user cancel and one fault cancel.
        private sealed class Executors : IWebExecutorFactory
        {
            private readonly CancellationTokenSource _user = new CancellationTokenSource();
            private readonly CancellationTokenSource _linked;

            public Executors()
            {
                _linked = CancellationTokenSource.CreateLinkedTokenSource(_user.Token, FaultedCts.Token);
            }

            public int AttemptsLimit => WebExecutor.DefaultAttemptsLimit;
            public TimeSpan FailesTimeLimit => WebExecutor.DefaultFailesTimeLimit;
            public CancellationTokenSource FaultedCts { get; } = new CancellationTokenSource();
            public CancellationToken LinkedCancel => _linked.Token;
            public CancellationToken UserCancel => _user.Token;
            public WebExecutor CreateExecutor() => new WebExecutor(LinkedCancel);
            public WebExecutor CreateExecutor(int attemptsLimit) => new WebExecutor(LinkedCancel, attemptsLimit, FailesTimeLimit);
            public WebExecutor CreateExecutor(int attemptsLimit, TimeSpan failesTimeLimit) => new WebExecutor(LinkedCancel, attemptsLimit, failesTimeLimit);
            public WebExecutor CreateExecutor(TimeSpan failesTimeLimit) => new WebExecutor(LinkedCancel, AttemptsLimit, failesTimeLimit);
            public void Cancel() => _user.Cancel();
            public bool IsCancellationRequested => LinkedCancel.IsCancellationRequested;
            public void ThrowIfCancellationRequested() => LinkedCancel.ThrowIfCancellationRequested();
            public bool IsUserCancellationRequested => _user.IsCancellationRequested;
            public bool IsFaultedCancellationRequested => FaultedCts.IsCancellationRequested;
            public void Dispose() => _linked.Dispose();
        }

        private sealed class Listener : IFileEventListener
        {
            public readonly ConcurrentQueue<string> Protected = new ConcurrentQueue<string>();
            public readonly ConcurrentQueue<string> Failed = new ConcurrentQueue<string>();

            public void OnFailed(string path, Exception exception) => Failed.Enqueue(path + ": " + exception.Message);
            public void OnSkipped(string path) { }
            public void OnUnchanged(IProtectRecord record) { }
            public void OnProtected(IProtectRecord record) => Protected.Enqueue(record.Path);
            public void OnProgress(IProgressItem item) { }
            public void OnHashCalculated(IProtectRecord record) { }
        }
    }
}
