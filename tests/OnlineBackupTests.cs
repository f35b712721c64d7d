using System;
using System.Collections.Concurrent;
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
                var callbacks = new CallbackManager(new SdkAuthProvider(Global.AuthServiceFactory.Create()));
                BackupRequestQueue.ForgetStored();
                var agent = new Agent(new CrossHostContext(bus, callbacks), new OnMainsPower());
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
                    Assert.Equal(new[] { Path.Combine(data.FullName, "a.txt") }, uploaded.ToArray());
                    var version = standIn.Store.Read(d => d.Files.Single(f => f.FileName == "a.txt").Versions.Single());
                    Assert.True(new FileInfo(standIn.Store.BlobPath(version.ServerFileName)).Length > 0, string.Join("; ", errors));
                }
                finally
                {
                    agent.Uninitialize();
                    ApplicationSettings.Reload();
                }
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
