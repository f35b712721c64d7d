using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using DorbeVex.ObraLio;
using DorbeVex.ObraLio.Contracts;
using DorbeVex.ObraLio.Service;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.FileFolder;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.SDK;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;
using VALSAFEN.Contracts.Pelnotia.BackupPolicy;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Shedule;
using VALSAFEN.Contracts.Pelnotia.ImageStream;
using VALSAFEN.SDK.DataAccess.Schedule;
using VALSAFEN.Contracts.Pelnotia.Policy;
using StorageType = VALSAFEN.Contracts.Pelnotia.UserAccount.StorageType;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// The online file and folder backup as the service runs it: the agent (built as ObraLioHost
    /// builds it) takes a queued request, its engine hook makes 045's FileBackupPerformer over an
    /// OnlineBackupSession, and the files go through the account's upload plug-in to the server
    /// stand-in.
    /// </summary>
    public class OnlineBackupTests
    {
        [Fact]
        public void QueuedOnlineBackupUploadsTheBackupSetToTheServer()
        {
            string folder = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(data.FullName, "a.txt"), "contents of a");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = SignIn(standIn, "olga", gcpUploads: true);
                new BackupsetRepository().Insert(login, new[]
                {
                    new BackupsetRepositoryItem(data.FullName, BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, false)
                });

                var bus = new EventBus();
                var uploaded = new ConcurrentQueue<string>();
                var errors = new ConcurrentQueue<string>();
                bus.Event<FileUploaded>().Subscribe(a => uploaded.Enqueue(a.Path));
                bus.Event<Error>().Subscribe(e => errors.Enqueue(e));
                try
                {
                    RunQueued(bus, NewRequest(login, BackupType.Online));

                    Assert.Equal(new[] { Path.Combine(data.FullName, "a.txt") }, uploaded.ToArray());
                    var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "a.txt").Versions.Single());
                    Assert.True(new FileInfo(standIn.Store.BlobPath(login, version.ServerFileName)).Length > 0, string.Join("; ", errors));
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        // A backup queued as the SDK's "back up now" queues it (ManualOnline) goes through the cloud
        // plug-in of the storage type the server names for the account (the agent refreshes the
        // stored account): GCP's files are named by the upload URLs the server hands out, where the
        // vendor's own storage (EllaRix) names them *.zip.aes256. The run ends with its CSV report.
        [Fact]
        public void SdkQueuedBackupUploadsThroughThePlugInOfTheAccountsStorageType()
        {
            string folder = Path.Combine(Path.GetTempPath(), "storage-" + Guid.NewGuid().ToString("N"));
            var data = Directory.CreateDirectory(Path.Combine(folder, "data"));
            File.WriteAllText(Path.Combine(data.FullName, "a.txt"), "contents of a");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = SignIn(standIn, "gina", gcpUploads: false);
                standIn.Store.Change(d => d.Accounts.Single(a => a.UserName == login).StorageType = (int)StorageType.GCP);
                new BackupsetRepository().Insert(login, new[]
                {
                    new BackupsetRepositoryItem(data.FullName, BackupOption.IsOnlineBackup | BackupOption.IsFolder, 0, false)
                });
                try
                {
                    RunQueued(new EventBus(), NewRequest(login, BackupType.ManualOnline));

                    var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "a.txt").Versions.Single());
                    Assert.False(version.ServerFileName.EndsWith(".zip.aes256"), version.ServerFileName);
                    Assert.True(new FileInfo(standIn.Store.BlobPath(login, version.ServerFileName)).Length > 0);
                    Assert.Single(Directory.GetFiles(ApplicationSettings.CsvReportsFolderFor(login), "*.csv"));
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        // An image-stream request backs up the image-stream folder it names and a backup-policy
        // request the folders of the policy it names, both as the server sets them: both reach 045's
        // file engine, and their files land on the stand-in (through the vendor's own storage, whose
        // upload server the account info names).
        [Fact]
        public void ImageStreamAndPolicyRequestsBackUpTheirFolders()
        {
            string folder = Path.Combine(Path.GetTempPath(), "isp-" + Guid.NewGuid().ToString("N"));
            var stream = Directory.CreateDirectory(Path.Combine(folder, "stream"));
            var policed = Directory.CreateDirectory(Path.Combine(folder, "policed"));
            File.WriteAllText(Path.Combine(stream.FullName, "s.txt"), "image stream file");
            File.WriteAllText(Path.Combine(policed.FullName, "p.txt"), "policy file");
            using (var standIn = new StandIn(Path.Combine(folder, "server")))
            {
                string login = SignIn(standIn, "ivo", gcpUploads: false);
                // The server's image-stream folder 7, backed up daily (as the advanced folder page sets it).
                standIn.Store.Change(d => d.Accounts.Single(a => a.UserName == login).ImageStreamSettings = new ImageStreamSettings
                {
                    ImageStreamFolders = new List<ImageStreamFolder>
                    {
                        new ImageStreamFolder
                        {
                            ImageStreamFolderId = 7, FolderPath = stream.FullName, FolderFriendlyName = "stream", RetentionPolicyTypeId = 1,
                            BackupSchedule = new BackupSchedule { ScheduleTypeId = (int)ScheduledTypeEnum.Daily, StartTime = DateTime.Today.AddHours(23) }
                        }
                    }
                });
                standIn.Store.Change(d => d.Accounts.Single(a => a.UserName == login).Policies = new[]
                {
                    new PolicyInfo
                    {
                        PolicyId = "p1", PolicyName = "Folders", IncludedCustomFolders = new[] { policed.FullName },
                        BackupScheduleSettings = new[] { new BackupScheduleSettingsInfo { ScheduleType = BackupPolicyScheduleType.Daily, ScheduledTime = DateTime.Today.AddHours(22) } }
                    }
                });
                try
                {
                    var imageStream = NewRequest(login, BackupType.ImageStream);
                    imageStream.Id = "7";
                    var policy = NewRequest(login, BackupType.BackupPolicy);
                    policy.Id = "p1";
                    RunQueued(new EventBus(), imageStream, policy);

                    var files = standIn.Store.Read(d => d.Files.Where(f => f.UserName == login).Select(f => f.FileName).OrderBy(n => n).ToArray());
                    Assert.Equal(new[] { "p.txt", "s.txt" }, files);
                }
                finally
                {
                    ApplicationSettings.Reload();
                }
            }
        }

        internal static Request NewRequest(string login, BackupType type)
        {
            return new Request
            {
                Id = Guid.NewGuid().ToString(),
                BackupSessionId = Guid.NewGuid(),
                Credo = new Credentials { Login = login, Password = "secret1" },
                Type = type,
                StartTime = DateTime.Now,
                CallingProcessName = "tests"
            };
        }

        // Runs the requests through an agent built as ObraLioHost builds it, until its queue is empty.
        internal static void RunQueued(EventBus bus, params Request[] requests)
        {
            var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
            BackupRequestQueue.ForgetStored();
            var agent = new Agent(new CrossHostContext(bus, callbacks), new OnMainsPower());
            agent.Initialize();
            try
            {
                foreach (var request in requests)
                    agent.NewBackupRequest(request);
                Thread.Sleep(1000);
                for (int i = 0; i < 120 && !agent.IsIdle(); i++)
                    Thread.Sleep(500);
                Assert.True(agent.IsIdle());
            }
            finally
            {
                agent.Uninitialize();
            }
        }

        // Starts the stand-in, points the client's server addresses at its port (another stand-in may
        // hold the configured one), uploads through the GCP plug-in when asked, and signs a new login in
        // (the client's account database outlives the run).
        internal static string SignIn(StandIn standIn, string name, bool gcpUploads)
        {
            standIn.Start();
            ApplicationSettings.Reload();
            var settings = (XmlElement)ApplicationSettings.AppConfig.XmlDoc.SelectSingleNode("//appSettings");
            foreach (var key in new[] { "UrlInfiniscale", "UrlCentralManagement" })
                ((XmlElement)settings.SelectSingleNode($"add[@key='{key}']")).SetAttribute("value", standIn.BaseUrl);
            if (gcpUploads)
            {
                var storage = settings.OwnerDocument.CreateElement("add");
                storage.SetAttribute("key", "OverrideStorageType");
                storage.SetAttribute("value", StorageType.GCP.ToString());
                settings.AppendChild(storage);
            }

            string login = name + Guid.NewGuid().ToString("N").Substring(0, 8);
            standIn.CreateAccount(login, "secret1", name, name + "@example.test", false, false);
            var loader = new BuildLoader();
            loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
            Global.BuildLoader = loader;
            WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
            Bootstrapper.SetupDatabase();
            Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
            return login;
        }

        // The machine's power line: WinForms' SystemInformation.PowerStatus is not implemented
        // under Mono, so the watcher is told the machine runs on mains power.
        internal sealed class OnMainsPower : BackupPowerStatusWatcher
        {
            public override bool IsOnBattery => false;
        }
    }
}
