using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the SQL Server backup wizard that the home page opens: the signed-in account, the
    /// agent service client the wizard runs its work through (none from the classic home page) and
    /// the SQL Server instances the VSS writer lists, read once so every step works on the same
    /// databases.
    /// </summary>
    public class MsSqlBackupWizardContext : IServerBackupWizardContext
    {
        private List<ServerUnit> servers;

        public MsSqlBackupWizardContext(Account account, IAgentServiceClient agentServiceClient = null)
        {
            Account = account;
            AgentServiceClient = agentServiceClient;
            ServerManager = new MsSqlManager(new VssBackup(true, OperationTypeWriterId.MsSqlWiterId), new MsSqlRepository(account.Login));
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

        public bool FirstRun
        {
            get { return !Account.HasConfiguredMsSqlBackupset; }
        }

        public BackupType BackupType
        {
            get { return BackupType.MsSql; }
        }

        public void Dispose()
        {
            ServerManager.Dispose();
        }
    }
}
