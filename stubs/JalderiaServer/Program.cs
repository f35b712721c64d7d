// Start of the JALDERIA server stand-in (see JalderiaServer.cs): listens on the host and port of
// its appSettings ("host", default 127.0.0.1; "port", default 60543, the SDK's plain port) and
// serves a small sample infrastructure until Enter is pressed or stdin closes.
using System;
using System.Collections;
using System.Configuration;
using Jalderia.Base.Storage;
using Jalderia.Common;

namespace Jalderia.ServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string host = ConfigurationManager.AppSettings["host"] ?? "127.0.0.1";
            int port;
            if (!int.TryParse(ConfigurationManager.AppSettings["port"], out port))
            {
                port = 60543;
            }

            using (new JalderiaServer(host, port, SampleData.Create(host, port)))
            {
                Console.WriteLine("JALDERIA server stand-in listening on tcp://{0}:{1}/{2}", host, port, JalderiaServer.ComponentManagerUri);
                Console.ReadLine();
            }
            return 0;
        }
    }

    /// <summary>
    /// A backup server with one disk storage holding one catalog, session, volume item and stream.
    /// </summary>
    public static class SampleData
    {
        public static JalderiaServerData Create(string host, int port)
        {
            var data = new JalderiaServerData();
            var computerId = Guid.NewGuid();
            var properties = new Hashtable();
            properties[JalderiaComputerProperty.ProductVersion.ToString()] = new Version(6, 0, 0, 0);
            data.Computers.Add(new JalderiaComputerInfo
            {
                id = computerId,
                address = host,
                machineName = "BACKUPSRV",
                port = port,
                role = JalderiaComputerRole.AdminServer | JalderiaComputerRole.BackupServer,
                state = JalderiaComputerState.Online,
                properties = properties,
            });

            var storageId = Guid.NewGuid();
            data.Storages.Add(new JalderiaStorageInfo
            {
                id = storageId,
                name = "Disk storage 1",
                computerId = computerId,
                address = "/var/backup/storage1",
                mediumType = JalderiaStorageMediumType.Disk,
                properties = new Hashtable(),
            });

            var catalogId = Guid.NewGuid();
            data.Catalogs[storageId] = new System.Collections.Generic.List<JalderiaDataCatalogInfo>
            {
                new JalderiaDataCatalogInfo { id = catalogId, name = "BACKUPSRV volumes", properties = new Hashtable() },
            };

            var sessionId = Guid.NewGuid();
            data.Sessions[catalogId] = new System.Collections.Generic.List<JalderiaDataSessionInfo>
            {
                new JalderiaDataSessionInfo
                {
                    id = sessionId,
                    creationTime = new DateTime(2026, 1, 1, 2, 0, 0, DateTimeKind.Utc),
                    completionTime = new DateTime(2026, 1, 1, 2, 30, 0, DateTimeKind.Utc),
                    completed = true,
                    backupType = BackupType.Full,
                    MetadataPathname = "/var/backup/storage1/BACKUPSRV/S1/session.meta",
                    properties = new Hashtable(),
                },
            };

            var itemId = Guid.NewGuid();
            data.Items.Add(new JalderiaDataItemInfo
            {
                id = itemId,
                sessionId = sessionId,
                type = DataItemType.Volume,
                name = "C:",
                completed = true,
                BackupType = BackupType.Full,
                properties = new Hashtable(),
            });
            data.Streams.Add(new JalderiaDataStreamInfo
            {
                id = Guid.NewGuid(),
                itemId = itemId,
                name = "C: data",
                completed = true,
                properties = new Hashtable(),
            });
            return data;
        }
    }
}
