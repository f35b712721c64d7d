using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Recovery;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.ObraLio.Contracts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Restore: the recovery database refreshed from the backup server and browsed
    /// (the restore queue itself still waits on its batch processors); the download stream the
    /// restore queue reads through.
    /// </summary>
    public class ClientRecoveryTests
    {
        // The refresh job as the SDK's RefreshRecoveryInfoJob runs it: the account signs in through
        // the auth service, RecoveryService.Get(account) pages the backed-up files from the server
        // into the account's recovery database, and the browse (RecoveryItemsReader, as the SDK's
        // GetRecoveryItems) lists the system's folders, files and versions from it.
        [Fact]
        public void RefreshFillsTheRecoveryDatabaseAndBrowseListsFilesAndVersions()
        {
            string folder = Path.Combine(Path.GetTempPath(), "grd-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(folder))
            {
                standIn.Start();
                // A new login per run: the recovery database is kept per login in the data folder.
                string login = "erin" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Erin", "erin@example.test", false, true);
                var older = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
                standIn.AddVersion(login, "PC1", "docs" + Path.DirectorySeparatorChar + "work", "a.txt", 4096, older, "h1", "s1");
                standIn.AddVersion(login, "PC1", "docs" + Path.DirectorySeparatorChar + "work", "a.txt", 8192, older.AddDays(1), "h2", "s2");
                standIn.AddVersion(login, "PC1", "docs", "b.txt", 2048, older, "h3", "s3");

                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                // The sign-in binds the web services to the account's backup server.
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);

                var recoverDb = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase();
                var service = RecoveryService.Get(account, recoverDb);
                service.StartRefresh(WS.Binding).Wait();
                // A second refresh asks only for what came after the marks the first one kept.
                service.StartRefresh(WS.Binding).Wait();

                Assert.False(service.IsRefreshingFailed);
                Assert.True(service.IsRefreshed);
                // A stop asked for while the refresh waits for its turn (the machine-wide mutex)
                // ends it once the turn comes.
                using (var turn = new Mutex(false, "RecoveryServiceDbMutex"))
                {
                    turn.WaitOne();
                    service.StartRefreshWithoutWaiting(WS.Binding);
                    var stopped = service.StopRefresh();
                    turn.ReleaseMutex();
                    Assert.True(stopped.Wait(TimeSpan.FromSeconds(30)));
                }

                var reader = new RecoveryItemsReader();
                var systems = reader.GetRecoveryItems(account, null, null, false);
                Assert.Equal(new[] { "PC1" }, systems.Select(s => s.Path).ToArray());

                var docs = (RecoveryDirectoryContract)reader.GetRecoveryItems(account, "PC1" + Path.DirectorySeparatorChar + "docs", null, true).Single();
                // Browse paths are in the client's Windows form.
                var names = docs.Children.Select(c => c.Path.Split('\\').Last()).OrderBy(n => n).ToArray();
                Assert.Equal(new[] { "b.txt", "work" }, names);

                var versions = reader.GetRecoveryItems(account, string.Join(Path.DirectorySeparatorChar.ToString(), "PC1", "docs", "work"), null, true)
                    .OfType<RecoveryDirectoryContract>().Single().Children.OfType<RecoveryFileContract>().ToArray();
                Assert.Single(versions);
                Assert.Equal(8, versions[0].FileVersion.SizeBytes / 1024);

                // A folder's size under a name filter counts only its matching files.
                var filtered = (RecoveryDirectoryContract)reader.GetRecoveryItems(account, "PC1" + Path.DirectorySeparatorChar + "docs", new RecoveryFilterContract { FileName = "b" }, false).Single();
                Assert.Equal(2 * 1024, filtered.FilesInfo.SizeBytes);

                // A restore item in a folder that was never backed up is dropped, the others kept.
                string sep = Path.DirectorySeparatorChar.ToString();
                var units = reader.GetDataUnits(account, new RecoveryItemContract[]
                {
                    new RecoveryFileContract { Path = string.Join(sep, "PC1", "docs", "b.txt") },
                    new RecoveryFileContract { Path = string.Join(sep, "PC1", "nowhere", "c.txt") }
                });
                Assert.Equal("b.txt", units.Single().Name);
            }
        }

        [Fact]
        public void RestoreDownloadDecryptsCountsAndStopsOrCancels()
        {
            byte[] plain = new byte[1000];
            new Random(1).NextBytes(plain);
            byte[] cipher;
            using (var aes = Aes.Create())
            {
                aes.Key = new byte[32];
                aes.IV = new byte[16];
                using (var enc = aes.CreateEncryptor())
                    cipher = enc.TransformFinalBlock(plain, 0, plain.Length);

                long reported = 0;
                using (var cts = new CancellationTokenSource())
                using (var stream = new PausableCryptoStream(new MemoryStream(cipher), aes.CreateDecryptor(), CryptoStreamMode.Read, cts.Token))
                {
                    stream.OnRead += n => reported = n;
                    var buffer = new byte[400];
                    var output = new MemoryStream();
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                        output.Write(buffer, 0, read);
                    Assert.Equal(plain, output.ToArray());
                    Assert.Equal(plain.Length, reported);

                    cts.Cancel();
                    Assert.Throws<OperationCanceledException>(() => stream.Read(buffer, 0, buffer.Length));
                    // A paused read ends on cancellation too, instead of waiting for a resume.
                    stream.Pause();
                    var paused = System.Threading.Tasks.Task.Run(() => stream.Read(buffer, 0, buffer.Length));
                    Assert.IsType<OperationCanceledException>(Assert.Throws<AggregateException>(() => paused.Wait(5000)).InnerException);
                    // Stop is checked before cancellation.
                    stream.Stop();
                    Assert.Throws<DownloadAbortedException>(() => stream.Read(buffer, 0, buffer.Length));
                }
            }
        }
    }
}
