namespace DorbeVex.Client.Library.UI.OldWizards
{
	/// <summary>
	/// last step of wizard interface.
	/// </summary>
	public interface IFinishStep
	{
		System.Threading.Tasks.Task<FinishResult> FinishWizard();

		/// <summary>
		/// Callers should check this before calling FinishWizard.
		/// </summary>
		bool CanFinish { get; }
	}
}
