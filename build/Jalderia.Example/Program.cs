// Example of the Jalderia SDK: connects to a remote management server (the stand-in
// build/JalderiaServer serves one on 127.0.0.1) at the host and port of the appSettings, in plain
// (no security) mode, and lists its computers, storages, catalogs, sessions, items and streams.
using System;
using System.Configuration;
using Jalderia.Base;
using Jalderia.Sdk;

namespace Jalderia.Example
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

            Infrastructure infrastructure = Infrastructure.Connect(host, port, SecurityMode.None);
            try
            {
                foreach (var computer in infrastructure.Computers)
                {
                    Console.WriteLine("computer {0} ({1}), version {2}", computer.MachineName, computer.Id, computer.JalderiaVersion);
                }
                foreach (var storage in infrastructure.Storages)
                {
                    Console.WriteLine("storage {0} at {1} on {2}", storage.Name, storage.Address, storage.BackupServer.MachineName);
                    foreach (var catalog in storage.Catalogs)
                    {
                        Console.WriteLine("  catalog {0}", catalog.Name);
                        foreach (var session in catalog.Sessions)
                        {
                            Console.WriteLine("    session {0} created {1:u}, completed: {2}", session.Id, session.CreationTime, session.IsCompleted);
                            foreach (var item in session.Items)
                            {
                                Console.WriteLine("      item {0} ({1})", item.Name, item.ItemType);
                                foreach (var stream in item.Streams)
                                {
                                    Console.WriteLine("        stream {0}", stream.Id);
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                infrastructure.CloseConnection();
            }
            return 0;
        }
    }
}
