using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Agent;

namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Context of the Exchange backup wizard that the home page opens: the signed-in account and
    /// the agent service client the wizard runs its work through (none from the classic home page).
    /// </summary>
    public class ExchangeBackupWizardContext : WizardContext
    {
        public ExchangeBackupWizardContext(Account account, IAgentServiceClient agentServiceClient = null)
        {
            Account = account;
            AgentServiceClient = agentServiceClient;
        }

        public Wizard Wizard { get; set; }

        public Account Account { get; private set; }

        public IAgentServiceClient AgentServiceClient { get; private set; }

        public void Dispose()
        {
        }
    }
}
