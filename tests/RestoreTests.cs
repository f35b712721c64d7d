using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.SDK.Jobs;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Enums;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using VALSAFEN.SDK.Contracts.DataContracts.Requests;
using VALSAFEN.Stubs.ServerStandIn;
using DorbeVex.ObraLio.Contracts;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Restore: the SDK's recovery job, as the service's JobFactory creates it, runs the
    /// restore through RecoveryRunner against the server stand-in.
    /// </summary>
    public class RestoreTests
    {
        // A file backed up on the stand-in (zipped, then encrypted with the account's key) is found
        // by the recovery browse, and the recovery job downloads, decrypts and unzips it into the
        // chosen folder without an error, once though it is chosen both alone and with its folder
        // (as the SDK console's recover verb asks), by the paths the browse answers.
        [Fact]
        public void RecoveryJobRestoresABackedUpFileIntoTheChosenFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rst-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The backup server's account services answer at the UrlInfiniscale setting (127.0.0.1:8780).
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                var account = SignInWithBackedUpFile(standIn, folder, "rita", out byte[] content);

                var service = RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase());
                service.StartRefresh(WS.Binding).Wait();
                var docs = new RecoveryItemsReader().GetRecoveryItems(account, @"PC1\docs", null, true).OfType<RecoveryDirectoryContract>().Single();
                var item = docs.Children.OfType<RecoveryFileContract>().Single();

                string target = Path.Combine(folder, "restored");
                Directory.CreateDirectory(target);
                var request = new RunRecoveryJobRequest { Items = new RecoveryItemContract[] { new RecoveryDirectoryContract { Path = docs.Path }, item }, RestoreDestination = target, ConflictResolution = ConflictResolutionContract.Override };
                var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
                using (var job = new JobFactory(new EventBus()).CreateJob(request, account, callbacks))
                {
                    job.Execute();
                    var session = (RecoveryJobSessionContract)job.GetJobSession();
                    Assert.Null(session.ErrorMessage);
                    Assert.Equal(0, session.Progress.Failed.Count);
                }

                string restored = Directory.GetFiles(target, "*", SearchOption.AllDirectories).Single();
                Assert.Equal(content, File.ReadAllBytes(restored));
            }
        }

        // A folder restored with its folder structure (IncludePath, as a hub script or the classic
        // view's tick asks) keeps its subfolder: docs\a.txt and docs\sub\a.txt both come back, each
        // in its own folder, as the server's recovery data names each file by its whole client path.
        [Fact]
        public void RecoveryJobKeepsTheRestoredFoldersSubfolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rsf-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                var account = SignInWithBackedUpFile(standIn, folder, "sami", out byte[] content);
                standIn.AddVersion(account.Login, "PC1", Path.Combine("docs", "sub"), "a.txt", content.Length, DateTime.UtcNow, "h1", "blob1");
                RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase()).StartRefresh(WS.Binding).Wait();
                var docs = new RecoveryItemsReader().GetRecoveryItems(account, @"PC1\docs", null, true).OfType<RecoveryDirectoryContract>().Single();

                string target = Path.Combine(folder, "restored");
                Directory.CreateDirectory(target);
                var request = new RunRecoveryJobRequest { Items = new RecoveryItemContract[] { new RecoveryDirectoryContract { Path = docs.Path } }, RestoreDestination = target, IncludePath = true, ConflictResolution = ConflictResolutionContract.Override };
                using (var job = new JobFactory(new EventBus()).CreateJob(request, account, new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()))))
                    job.Execute();

                Assert.Equal(content, File.ReadAllBytes(Path.Combine(target, "docs", "a.txt")));
                Assert.Equal(content, File.ReadAllBytes(Path.Combine(target, "docs", "sub", "a.txt")));
            }
        }

        // A restore of all versions (the classic view's choice) ends when a version's download
        // keeps failing (its stored copy is gone), with the file counted as failed.
        [Fact]
        public void RestoreOfAllVersionsEndsWhenAVersionCannotBeDownloaded()
        {
            string folder = Path.Combine(Path.GetTempPath(), "rav-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                var account = SignInWithBackedUpFile(standIn, folder, "vera", out byte[] content);
                File.Delete(standIn.Store.BlobPath("blob1"));
                RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase()).StartRefresh(WS.Binding).Wait();
                var reader = new RecoveryItemsReader();
                var item = reader.GetRecoveryItems(account, @"PC1\docs", null, false).OfType<RecoveryDirectoryContract>().Single().Children.Single();
                var units = reader.GetDataUnits(account, new[] { item });

                var runner = new RecoveryRunner(new RecoveryContext(units, account, folder, units.Sum(u => u.Size), false, recoverAllVersion: true), () => null, path => OverrideAction.Override);
                int failed = -1;
                using (var completed = new ManualResetEventSlim())
                {
                    runner.Completed += (sender, progress) => { failed = progress.FailedCount; completed.Set(); };
                    runner.Run();
                    Assert.True(completed.Wait(TimeSpan.FromMinutes(2)));
                }
                Assert.Equal(1, failed);
            }
        }

        // Signs a new account in against the started stand-in, whose PC1\docs\a.txt is backed up
        // there as the backup leaves it (zipped, then encrypted with the account's key).
        internal static Account SignInWithBackedUpFile(StandIn standIn, string folder, string name, out byte[] content)
        {
            standIn.Start();
            string login = name + Guid.NewGuid().ToString("N").Substring(0, 8);
            standIn.CreateAccount(login, "secret1", name, name + "@example.test", false, true);
            content = new byte[3000];
            new Random(3).NextBytes(content);
            standIn.AddVersion(login, "PC1", "docs", "a.txt", content.Length, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h1", "blob1");
            var loader = new BuildLoader();
            loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
            Global.BuildLoader = loader;
            WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
            Bootstrapper.SetupDatabase();
            var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);

            string plainFile = Path.Combine(folder, "a.txt");
            File.WriteAllBytes(plainFile, content);
            new RealTimeZipArchiver().CompressFile(plainFile, plainFile + ".zip");
            using (var encryptor = Cryptor.NewAes256().GetEncryptor(new RemoteEncKey(account.BackupServer).GetSecret(CancellationToken.None)))
            using (var blob = new CryptoStream(File.Create(standIn.Store.BlobPath("blob1")), encryptor, CryptoStreamMode.Write))
            {
                byte[] zip = File.ReadAllBytes(plainFile + ".zip");
                blob.Write(zip, 0, zip.Length);
            }
            return account;
        }
    }
}
