/*
 * Comparison kinds for validators: equal, not equal, and not greater.
 */
namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	public enum CompareOperation
	{
		Equal = 0,
		NotEqual = 1,
		NotGreater = 2
	}
}
