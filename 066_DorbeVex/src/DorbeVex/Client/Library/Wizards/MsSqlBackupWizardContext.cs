using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;
using VALSAFEN.Client.Core.DB.Repositories;
using VALSAFEN.Client.Core.Engines.Backup.ServerBackup.SQL;
using VALSAFEN.Client.Core.Engines.Backup.ShadowCopy;
using DorbeVex.ObraLio.Contracts;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the SQL Server backup wizard that the home page opens, over the SQL Server
    /// instances the VSS writer lists.
    /// </summary>
    public class MsSqlBackupWizardContext : ServerBackupWizardContext
    {
        public MsSqlBackupWizardContext(Account account, IAgentServiceClient agentServiceClient = null)
            : base(account, agentServiceClient, new MsSqlManager(new VssBackup(true, OperationTypeWriterId.MsSqlWiterId), new MsSqlRepository(account.Login)))
        {
        }

        public override bool FirstRun
        {
            get { return !Account.HasConfiguredMsSqlBackupset; }
        }

        public override BackupType BackupType
        {
            get { return BackupType.MsSql; }
        }
    }
}
