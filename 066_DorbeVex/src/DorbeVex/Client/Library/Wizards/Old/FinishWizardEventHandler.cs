namespace DorbeVex.Client.Library.Wizards.Old
{
	/// <summary>
	/// Raised when a wizard completes.
	/// </summary>
	public delegate void FinishWizardEventHandler(object sender, FinishWizardEventArgs args);
}
