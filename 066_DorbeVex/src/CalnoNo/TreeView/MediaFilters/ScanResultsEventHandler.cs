namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// Represents the method that will handle the <see cref="M:MediaFiltersPresentationModel.ScanCompleted"/> event
	/// </summary>
	/// <param name="sender">The source of the event.</param>
	/// <param name="filter">A type of the filter which scan results were returned.</param>
	public delegate void ScanResultsEventHandler(object sender, MediaFilterType filter);
}
