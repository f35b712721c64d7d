namespace DorbeVex.Client.Library.Wizards
{
    /// <summary>
    /// Thrown by a step's Submit after it has shown the user why the wizard cannot go on (066
    /// MsSqlSchedulerStep's permission checks): the step stays, and as the message is already
    /// shown, the wizard's error line stays empty.
    /// </summary>
    public class PreventWizardStepException : WizardException
    {
        public PreventWizardStepException()
            : base(string.Empty)
        {
        }
    }
}
