namespace DorbeVex.Client.Library.Wizards.Old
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
