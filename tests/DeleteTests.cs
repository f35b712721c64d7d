using System;
using System.IO;
using System.Linq;
using VALSAFEN.Client.Core;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.Delete;
using VALSAFEN.Client.Core.Init;
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Settings;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.SDK.Contracts.DataContracts;
using VALSAFEN.SDK.Contracts.DataContracts.Jobs.Recovery;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Stubs.ServerStandIn;
using Xunit;

namespace VALSAFEN.Tests
{
    /// <summary>
    /// Delete: the recovery delete processor, as the recovery view and the retention
    /// policy create it, deletes a backed-up file's versions on the server stand-in and from the
    /// recovery database.
    /// </summary>
    public class DeleteTests
    {
        [Fact]
        public void DeleteProcessorDeletesABackedUpFileOnTheServerAndFromTheRecoveryDatabase()
        {
            string folder = Path.Combine(Path.GetTempPath(), "del-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                standIn.Start();
                string login = "dora" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Dora", "dora@example.test", false, true);
                standIn.AddVersion(login, "PC1", "docs", "a.txt", 5000, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h1", "blob1");
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                var service = RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase());
                service.StartRefresh(WS.Binding).Wait();

                var reader = new RecoveryItemsReader();
                string docs = "PC1" + Path.DirectorySeparatorChar + "docs";
                var item = reader.GetRecoveryItems(account, docs, null, true)
                    .OfType<RecoveryDirectoryContract>().Single().Children.OfType<RecoveryFileContract>().Single();
                item.Path = item.Path.Replace('\\', Path.DirectorySeparatorChar);
                var units = reader.GetDataUnits(account, new RecoveryItemContract[] { item });

                var processor = new DeleteProcessor(Environment.MachineName, units, new ProtectRepository(DB.ProtectSync()));
                FinishDeleteEventArgs finished = null;
                processor.Finish += (sender, e) => finished = e;
                processor.Delete();

                Assert.Null(finished.ErrorMessage);
                Assert.Equal(1, finished.FilesProcessed);
                Assert.True(standIn.Store.Read(d => d.Files.Where(f => f.UserName == login).All(f => f.Deleted)));
                Assert.Empty(reader.GetRecoveryItems(account, docs, null, true)
                    .OfType<RecoveryDirectoryContract>().SelectMany(d => d.Children.OfType<RecoveryFileContract>()));
            }
        }

        // Folder delete: the server deletes the folder's files in a process the client polls; the
        // folder leaves the recovery database with its files.
        [Fact]
        public void DeleteProcessorDeletesABackedUpFolderOnTheServerAndFromTheRecoveryDatabase()
        {
            string folder = Path.Combine(Path.GetTempPath(), "delf-" + Guid.NewGuid().ToString("N"));
            using (var standIn = new StandIn(Path.Combine(folder, "server"), 8780))
            {
                standIn.Start();
                string login = "dora" + Guid.NewGuid().ToString("N").Substring(0, 8);
                standIn.CreateAccount(login, "secret1", "Dora", "dora@example.test", false, true);
                standIn.AddVersion(login, "PC1", "docs", "a.txt", 5000, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h1", "blob1");
                standIn.AddVersion(login, "PC1", "docs\\sub", "b.txt", 700, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h2", "blob2");
                standIn.AddVersion(login, "PC1", "keep", "c.txt", 900, new DateTime(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc), "h3", "blob3");
                var loader = new BuildLoader();
                loader.InitSpecificBuild(ApplicationSettings.BuildTypeString, TestPaths.Bin);
                Global.BuildLoader = loader;
                WS.Binding = new FailOverWebBinding(standIn.BaseUrl, null, null, standIn.BaseUrl, standIn.BaseUrl, false);
                Bootstrapper.SetupDatabase();
                var account = Global.AuthServiceFactory.Create().Auth(new Credentials { Login = login, Password = "secret1" }, null, null);
                var service = RecoveryService.Get(account, new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, account.Login).NewRecoverDatabase());
                service.StartRefresh(WS.Binding).Wait();

                var reader = new RecoveryItemsReader();
                var docs = reader.GetRecoveryItems(account, "PC1", null, true)
                    .OfType<RecoveryDirectoryContract>().Single().Children.OfType<RecoveryDirectoryContract>().Single(d => d.Path.EndsWith("docs"));
                docs.Path = docs.Path.Replace('\\', Path.DirectorySeparatorChar);
                var units = reader.GetDataUnits(account, new RecoveryItemContract[] { docs });

                var processor = new DeleteProcessor(Environment.MachineName, units, new ProtectRepository(DB.ProtectSync()));
                FinishDeleteEventArgs finished = null;
                processor.Finish += (sender, e) => finished = e;
                processor.Delete();

                Assert.Null(finished.ErrorMessage);
                Assert.Equal(1, finished.FoldersProcessed);
                Assert.Equal(new[] { "c.txt" }, standIn.Store.Read(d => d.Files.Where(f => f.UserName == login && !f.Deleted).Select(f => f.FileName).ToArray()));
                Assert.True(reader.GetRecoveryItems(account, "PC1", null, true)
                    .OfType<RecoveryDirectoryContract>().Single().Children.Single().Path.EndsWith("keep"));
            }
        }
    }
}
