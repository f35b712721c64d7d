/*
 * Carries the FinishResult a wizard ended with, set once in the constructor and read-only
 * afterwards.
 */
namespace DorbeVex.Client.Library.UI.OldWizards
{
    public class FinishWizardEventArgs
    {
        FinishResult _result;

        public FinishWizardEventArgs(FinishResult result)
        {
            this._result = result;
        }

        public FinishResult Result
        {
            get
            {
                return _result;
            }
        }
    }
}
