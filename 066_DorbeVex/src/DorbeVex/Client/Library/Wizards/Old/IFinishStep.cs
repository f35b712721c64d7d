namespace DorbeVex.Client.Library.Wizards.Old
{
	/// <summary>
	/// last step of wizard interface.
	/// </summary>
	public interface IFinishStep
	{
		FinishResult FinishWizard();

		/// <summary>
		/// Callers should check this before calling FinishWizard.
		/// </summary>
		bool CanFinish { get; }
	}
}
