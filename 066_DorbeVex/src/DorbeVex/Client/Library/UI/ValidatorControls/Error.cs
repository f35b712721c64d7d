namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	// One validation error of ErrorCollection, kept in Index order.
	internal class Error
	{
		public int Index { get; set; }
	}
}
