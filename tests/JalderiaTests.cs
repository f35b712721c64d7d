using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Jalderia.Base;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk;
using Jalderia.Sdk.FileSystem;
using Jalderia.Sdk.Notifications;
using Jalderia.ServerStandIn;
using Xunit;
using P = Jalderia.ObjectModel.Notifications;

namespace VALSAFEN.Tests
{
    public class JalderiaTests
    {
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void SdkWalksComputersToStreamsOfTheServer()
        {
            int port = FreePort();
            var data = SampleData.Create("127.0.0.1", port);
            using (new JalderiaServer("127.0.0.1", port, data))
            {
                Infrastructure infrastructure = Infrastructure.Connect("127.0.0.1", port, SecurityMode.None);
                try
                {
                    var computer = infrastructure.Computers.Single();
                    Assert.Equal("BACKUPSRV", computer.MachineName);
                    Assert.Equal(new Version(6, 0, 0, 0), computer.JalderiaVersion);

                    var storage = infrastructure.Storages.Single();
                    Assert.Equal(data.Storages[0].id, storage.Id);
                    Assert.Same(computer, storage.BackupServer);
                    var catalog = storage.Catalogs.Single();
                    Assert.Equal("BACKUPSRV volumes", catalog.Name);
                    var session = catalog.Sessions.Single();
                    Assert.True(session.IsCompleted);
                    Assert.Equal("/var/backup/storage1/BACKUPSRV/S1/session.meta", session.MetadataPathname);
                    var item = session.Items.Single();
                    Assert.Equal(Jalderia.Base.Storage.DataItemType.Volume, item.ItemType);
                    Assert.True(item.IsFullBackup);
                    Assert.Equal(data.Streams[0].id, item.Streams.Single().Id);

                    // The stand-in serves no notification manager: the first load and the directory
                    // add fail, and the collections hold nothing that the server does not.
                    Assert.ThrowsAny<Exception>(() => infrastructure.NotificationCollectors.Count);
                    var collector = new FileNotificationCollector(infrastructure, "log", "/tmp/jalderia.log");
                    Assert.ThrowsAny<Exception>(() => infrastructure.NotificationCollectors.Add(collector));
                    Assert.False(infrastructure.NotificationCollectors.Contains(collector));
                    Assert.ThrowsAny<Exception>(() => infrastructure.NotificationStreams.Count);
                    var stream = new TaskNotificationStream(infrastructure) { Name = "tasks" };
                    Assert.ThrowsAny<Exception>(() => infrastructure.NotificationStreams.Add(stream));
                    Assert.False(infrastructure.NotificationStreams.Contains(stream));
                }
                finally
                {
                    infrastructure.CloseConnection();
                }
            }
        }

        /// <summary>A notification manager that holds one file collector record.</summary>
        private sealed class FileCollectorManager : P.INotificationCollectors
        {
            public readonly P.FileNotificationCollector Record = new P.FileNotificationCollector
            {
                CollectorId = Guid.NewGuid(), Name = "log", Pathname = "/var/log/a.log", Delay = 500, ModificationTime = DateTime.Now
            };

            public event EventHandler<Jalderia.Common.ChangedEventArgs<P.NotificationCollector>> CollectorChanged { add { } remove { } }
            public void AddCollector<TCollector>(ref TCollector collector) where TCollector : P.NotificationCollector { throw new NotSupportedException(); }
            public bool UpdateCollector<TCollector>(ref TCollector collector) where TCollector : P.NotificationCollector { return true; }
            public bool DeleteCollector(Guid collectorId) { throw new NotSupportedException(); }
            public P.NotificationCollector GetCollector(Guid collectorId) { return collectorId == Record.CollectorId ? Record : null; }
            public IEnumerable<P.NotificationCollector> EnumCollectors() { return new[] { Record }; }
            public void TestCollectorSendingMessage(P.NotificationCollector collector, P.NotificationStreamCollector streamCollector) { throw new NotSupportedException(); }
        }

        // A file collector read from the directory has its delay; Update writes the local path and
        // delay, and Refresh takes the directory's path and delay over local edits.
        [Fact]
        public void FileCollectorKeepsPathAndDelayWithTheDirectory()
        {
            int port = FreePort();
            using (new JalderiaServer("127.0.0.1", port, SampleData.Create("127.0.0.1", port)))
            {
                Infrastructure infrastructure = Infrastructure.Connect("127.0.0.1", port, SecurityMode.None);
                try
                {
                    // The stand-in serves no notification manager, so one is put in its place.
                    var manager = new FileCollectorManager();
                    typeof(Infrastructure).GetField("notificationCollectorsManager", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(infrastructure, manager);

                    var collector = (FileNotificationCollector)infrastructure.NotificationCollectors.Single();
                    Assert.Equal(500, collector.Delay);

                    collector.Path = "/var/log/b.log";
                    collector.Delay = 700;
                    Assert.True(collector.Update());
                    Assert.Equal("/var/log/b.log", manager.Record.Pathname);
                    Assert.Equal(700, manager.Record.Delay);

                    manager.Record.Pathname = "/var/log/c.log";
                    manager.Record.Delay = 900;
                    collector.Path = "/tmp/local.log";
                    collector.Refresh();
                    Assert.Equal("/var/log/c.log", collector.Path);
                    Assert.Equal(900, collector.Delay);
                }
                finally
                {
                    infrastructure.CloseConnection();
                }
            }
        }

        /// <summary>An agent's file browser: drive root 1 holds Docs (2), which holds Sub (3), which holds Deep (4) with a.txt (5).</summary>
        private sealed class FileTransferStandIn : IFileTransfer
        {
            public readonly Guid VolumeId = Guid.NewGuid();

            private static FileItem Item(ulong parentId, ulong id, string name, JalderiaFileAttributes attrib)
            {
                return new FileItem(parentId, new JalderiaFileInfo { id = id, name = name, attrib = attrib });
            }

            private readonly FileItem[] items =
            {
                Item(1, 2, "Docs", JalderiaFileAttributes.Directory), Item(2, 3, "Sub", JalderiaFileAttributes.Directory),
                Item(3, 4, "Deep", JalderiaFileAttributes.Directory), Item(4, 5, "a.txt", JalderiaFileAttributes.Archive),
            };

            public Hashtable EnumFiles(FileSearchFilter filter)
            {
                var start = filter.SearchingItems[VolumeId] == null ? 1UL : filter.SearchingItems[VolumeId].Single();
                var found = new List<FileItem>();
                foreach (var item in items)
                {
                    if (item.ParentId == start || (filter.Recursively && found.Any(f => f.Id == item.ParentId)))
                    {
                        found.Add(item);
                    }
                }

                return new Hashtable { { VolumeId, found.ToArray() } };
            }

            public bool HasIndexStream(Guid volumeId) { throw new NotSupportedException(); }
            public Stream GetFileStream(Guid volumeId, string fileName) { throw new NotSupportedException(); }
            public IEnumerable<VolumeItem> EnumVolumeItems() { throw new NotSupportedException(); }
            public void EnumFiles(FileSearchFilter filter, IFileTransferChunk chunk) { throw new NotSupportedException(); }
            public void StopEnumeration() { throw new NotSupportedException(); }
            public IEnumerable<FileItem> GetDirectoryFiles(Guid volumeId, string[] directoryPath, ulong directoryId) { throw new NotSupportedException(); }
            public void Dispose() { }
        }

        [Fact]
        public void SessionFoldersOfARecursiveListingSitInTheirOwnFolders()
        {
            var transfer = new FileTransferStandIn();
            var drive = new SessionDriveInfo(new VolumeItem { Id = transfer.VolumeId, Name = "C:", Letter = 'C' }, transfer);
            var docs = drive.EnumerateDirectories().Single();
            Assert.Equal("/Docs", docs.Path);

            var below = docs.EnumerateDirectories("*", SearchOption.AllDirectories).ToList();
            Assert.Equal(new[] { "/Docs/Sub", "/Docs/Sub/Deep" }, below.Select(d => d.Path));
            Assert.Same(docs, below[0].Parent);
            Assert.Same(below[0], below[1].Parent);
            var file = docs.EnumerateFiles("*", SearchOption.AllDirectories).Single();
            Assert.Equal("/Docs/Sub/Deep/a.txt", file.Path);
            Assert.Equal("Deep", file.Directory.Name);

            var all = drive.EnumerateDirectories("*", SearchOption.AllDirectories).ToList();
            Assert.Equal(new[] { "/Docs", "/Docs/Sub", "/Docs/Sub/Deep" }, all.Select(d => d.Path));
            Assert.Null(all[0].Parent);
            Assert.Same(all[1], all[2].Parent);
        }
    }
}
