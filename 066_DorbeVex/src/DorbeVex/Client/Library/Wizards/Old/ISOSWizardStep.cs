namespace DorbeVex.Client.Library.UI.OldWizards
{
	/// <summary>
	/// step of wizard interface.
	/// </summary>
	public interface ISOSWizardStep
	{
		/// <summary>
		/// Text shown for the current step.
		/// </summary>
		string Title { get;}
		string Details { get; }
	}
}
