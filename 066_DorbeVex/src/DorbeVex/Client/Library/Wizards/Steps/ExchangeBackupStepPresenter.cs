namespace DorbeVex.Client.Library.Wizards.Steps
{
    /// <summary>
    /// The Exchange backup step's page: the server backup step's, over the Exchange databases.
    /// </summary>
    public class ExchangeBackupStepPresenter : ServerBackupStepPresenter
    {
        public ExchangeBackupStepPresenter(ExchangeBackupStep step) : base(step)
        {
        }
    }
}
