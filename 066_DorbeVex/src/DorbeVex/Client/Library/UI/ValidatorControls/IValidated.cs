/*
 * Validation state of a control: validity, its error text, and showing or hiding it.
 */
namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	public interface IValidated
	{
		bool IsValid { get; }
		string GetError( );
		void ShowError();
		void HideError();
	}
}
