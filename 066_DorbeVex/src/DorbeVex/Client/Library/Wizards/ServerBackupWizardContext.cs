using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// What the SQL Server and Exchange wizard contexts share: the signed-in account, the agent
    /// service client the wizard runs its work through (none from the classic home page) and the
    /// servers the manager lists, read once so every step works on the same databases.
    /// </summary>
    public abstract class ServerBackupWizardContext : IServerBackupWizardContext
    {
        private List<ServerUnit> servers;

        protected ServerBackupWizardContext(Account account, IAgentServiceClient agentServiceClient, ServerManager serverManager)
        {
            Account = account;
            AgentServiceClient = agentServiceClient;
            ServerManager = serverManager;
        }

        public Wizard Wizard { get; set; }

        public Account Account { get; private set; }

        public IAgentServiceClient AgentServiceClient { get; private set; }

        public ServerManager ServerManager { get; private set; }

        public IEnumerable<ServerUnit> Servers
        {
            get { return servers ?? (servers = ServerManager.GetServers().ToList()); }
        }

        public IEnumerable<ServerDatabase> Databases
        {
            get { return Servers.SelectMany(s => s.Databases); }
        }

        public ServerUnit ServerUnit
        {
            get { return Servers.FirstOrDefault(); }
        }

        public long BackupsetSize { get; set; }

        public abstract bool FirstRun { get; }

        public abstract BackupType BackupType { get; }

        public void Dispose()
        {
            ServerManager.Dispose();
        }
    }
}
