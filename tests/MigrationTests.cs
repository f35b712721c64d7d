using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using DorbeVex.ObraLio;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.Engines.Migration;
using VALSAFEN.Client.Core.Engines.Migration.Settings;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Secure.Container;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Contracts.BackupServer.RDSS;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.Client.Library.Core.TaskScheduler;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The migration pass (045 Engines/Migration): the settings of a signed-in account collected,
    /// sealed to the server's migration key and uploaded to the stand-in. The pass is started as the
    /// service starts it: a CreateAndUploadMigrationSnapshot request queued at the agent.
    /// </summary>
    public class MigrationTests
    {
        [Fact]
        public void QueuedMigrationSnapshotSealsTheSettingsAndUploadsThemToTheServer()
        {
            string folder = Path.Combine(Path.GetTempPath(), "migration-" + Guid.NewGuid().ToString("N"));
            // A login of its own: the artifacts and their markers are kept per login between runs.
            string login = "mona" + Guid.NewGuid().ToString("N").Substring(0, 8);
            using (var standIn = new StandIn(folder, 8780))
            {
                standIn.Start();
                standIn.CreateAccount(login, "secret1", "Mona", "mona@example.test", false, true);
                standIn.Store.Change(d => d.Accounts.Single(a => a.UserName == login).Features = new EnabledFeatures { MigrationSettings = true });
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                Bootstrapper.SetupWeb();
                Bootstrapper.SetupDatabase();
                Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                // The pass names the device by the installation id, which the desktop client's first
                // start makes (ValleLinContext); a fresh data folder has none until a later test runs it.
                if (Config.Instance.InstallationId == Guid.Empty)
                    Config.Instance.InstallationId = Guid.NewGuid();
                BackupRequestQueue.ForgetStored();
                var agent = new Agent(new EventBus());
                agent.Initialize();
                try
                {
                    agent.NewBackupRequest(MigrationSnapshotRequest.For(login));
                    Thread.Sleep(1000);
                    for (int i = 0; i < 60 && !agent.IsIdle(); i++)
                        Thread.Sleep(500);
                    Assert.True(agent.IsIdle());
                }
                finally
                {
                    agent.Uninitialize();
                }

                var uploads = standIn.Store.Change(d => d.Records.Where(r => r.Kind == "MigrationArtifact").Select(r => r.Text.Split(' ')).ToList());
                // The file and folder selection goes only where the policy poll says no remote policy
                // administers it; the stand-in's plain Success answer leaves that unknown.
                Assert.Equal(new[] { "SettingsGeneral" }, uploads.Select(u => u[0]));
                // The general settings reached the blob store sealed: the server's private key opens
                // the zip that holds the settings document.
                var sealedBytes = FilePart(File.ReadAllBytes(standIn.Store.BlobPath(uploads[0].Last())));
                var key = new PrimeEnvelopeEncKey(standIn.MigrationKey.PublicKey, standIn.MigrationKey.PrivateKey, new P256EciesEncapsulator());
                using (var plain = key.OpenDecryptingStream(new MemoryStream(sealedBytes), default(System.Threading.CancellationToken)))
                using (var zip = new ZipArchive(plain, ZipArchiveMode.Read))
                    Assert.Contains(zip.Entries, e => e.FullName == MigrationSettingsLocation.GeneralDocumentName);
                // The artifact was taken down once sent.
                Assert.False(File.Exists(MigrationSettingsLocation.GeneralArtifactPathFor(login)));
            }
        }

        // The file and folder selection goes out only where no remote policy owns it: a policy that
        // is present leaves nothing to collect and one that cannot be told fails; with none, the
        // selection is sealed and sent.
        [Fact]
        public void FilesAndFoldersAreSentOnlyWhenNoRemotePolicyOwnsThem()
        {
            Bootstrapper.SetupDatabase();
            var account = new Account("lea" + Guid.NewGuid().ToString("N").Substring(0, 8));
            var key = MigrationKey.TryRead("k1", Convert.ToBase64String(P256.GenerateKeyPair().PublicKey));
            var sent = new List<MigrationArtifactKind>();
            var policy = MigrationPolicyPresence.Present;
            var runner = new MigrationSettingsRunner(policy: a => policy, key: a => key, schedules: a => new ScheduleTask[0],
                send: (a, kind, path, device, fingerprint, k) => { sent.Add(kind); return MigrationSendResult.Sent(1, TimeSpan.Zero, TimeSpan.Zero); });
            var installation = Guid.NewGuid();

            Assert.Equal(MigrationSettingsOutcome.NothingToCollect, runner.CollectFilesAndFolders(account, "PC1", installation));
            policy = MigrationPolicyPresence.Unknown;
            Assert.Equal(MigrationSettingsOutcome.Failed, runner.CollectFilesAndFolders(account, "PC1", installation));
            policy = MigrationPolicyPresence.None;
            Assert.Equal(MigrationSettingsOutcome.Written, runner.CollectFilesAndFolders(account, "PC1", installation));
            Assert.Equal(MigrationArtifactKind.SettingsFilesAndFolders, Assert.Single(sent));
        }

        /// <summary>The file part of the multipart form the transport posted.</summary>
        private static byte[] FilePart(byte[] body)
        {
            string text = Encoding.GetEncoding(28591).GetString(body);
            string boundary = text.Substring(0, text.IndexOf("\r\n", StringComparison.Ordinal));
            int start = text.IndexOf("\r\n\r\n", text.IndexOf("name=\"file\"", StringComparison.Ordinal), StringComparison.Ordinal) + 4;
            int end = text.LastIndexOf("\r\n" + boundary + "--", StringComparison.Ordinal);
            return body.Skip(start).Take(end - start).ToArray();
        }
    }
}
