namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// File type category, that is used to classificate files in global filter.<br/>
	/// It has a link with a <see cref="DorbeVex.Common.Settings.GlobalFilters"/>
	/// </summary>
	public enum MediaFilterType
	{
		/// <summary>
		/// Documents
		/// </summary>
		Documents,
		/// <summary>
		/// Images
		/// </summary>
		Images,
		/// <summary>
		/// Music
		/// </summary>
		Music,
		/// <summary>
		/// Video
		/// </summary>
		Video
	}
}
