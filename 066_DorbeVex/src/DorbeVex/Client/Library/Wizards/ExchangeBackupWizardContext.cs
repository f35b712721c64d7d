using System.Collections.Generic;
using System.Linq;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the Exchange backup wizard that the home page opens: the signed-in account, the
    /// agent service client the wizard runs its work through (none from the classic home page) and
    /// the Exchange servers the VSS writer lists, read once so every step works on the same
    /// databases.
    /// </summary>
    public class ExchangeBackupWizardContext : IServerBackupWizardContext
    {
        private List<ServerUnit> servers;

        public ExchangeBackupWizardContext(Account account, IAgentServiceClient agentServiceClient = null)
        {
            Account = account;
            AgentServiceClient = agentServiceClient;
            // The Exchange database helper signs in to the Exchange management shell as the account's
            // Exchange user.
            var credentials = new WindowsCredentials(account.ExchangeUser, account.ExchangePassword);
            ServerManager = new ExchangeManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId), new ExchangeRepository(account.Login, credentials));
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
            get { return !Account.HasConfiguredExchangeBackupset; }
        }

        public BackupType BackupType
        {
            get { return BackupType.Exchange; }
        }

        public void Dispose()
        {
            ServerManager.Dispose();
        }
    }
}
