using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Exchange;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using DorbeVex.Client.Library.Core.TaskScheduler;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the Exchange backup wizard that the home page opens, over the Exchange servers
    /// the VSS writer lists.
    /// </summary>
    public class ExchangeBackupWizardContext : ServerBackupWizardContext
    {
        // The Exchange database helper signs in to the Exchange management shell as the account's
        // Exchange user.
        public ExchangeBackupWizardContext(Account account, IAgentServiceClient agentServiceClient = null)
            : base(account, agentServiceClient, new ExchangeManager(new VssBackup(true, OperationTypeWriterId.ExchangeWriterId),
                new ExchangeRepository(account.Login, new WindowsCredentials(account.ExchangeUser, account.ExchangePassword))))
        {
        }

        public override bool FirstRun
        {
            get { return !Account.HasConfiguredExchangeBackupset; }
        }

        public override BackupType BackupType
        {
            get { return BackupType.Exchange; }
        }
    }
}
