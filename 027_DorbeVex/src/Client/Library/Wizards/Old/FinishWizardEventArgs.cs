/*
 * Wraps the FinishResult that WizardControl hands to Finish subscribers, set once in the
 * constructor and never changed.
 */
namespace DorbeVex.Client.Library.Wizards.Old
{
    public class FinishWizardEventArgs
    {
        private readonly FinishResult _result;

        public FinishWizardEventArgs(FinishResult result)
        {
            this._result = result;
        }

        public FinishResult Result {
            get
            {
                return this._result;
            }
        }
    }
}
