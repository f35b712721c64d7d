using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Jalderia.Base;
using Jalderia.Sdk;
using Jalderia.ServerStandIn;
using Xunit;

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
                }
                finally
                {
                    infrastructure.CloseConnection();
                }
            }
        }
    }
}
