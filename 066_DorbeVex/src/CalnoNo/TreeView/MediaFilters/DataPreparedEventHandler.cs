namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// Represents the method that will handle the <see cref="M:MediaFiltersPresentationModel.DataPrepared"/> event
	/// </summary>
	public delegate void DataPreparedEventHandler();
}
