using System.Drawing;

namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// The public interface for all presentation models of filters.
	/// </summary>
	public interface IMediaFilterControl
	{
		/// <summary>
		/// Gets or sets a value indicating whether this instance is in progress.
		/// </summary>
		/// <value><c>true</c> if this instance is in progress; otherwise, <c>false</c>.</value>
		bool InProgress { get; set; }
		/// <summary>
		/// Gets or sets the name of the filter.
		/// </summary>
		/// <value>The name of the filter.</value>
		string FilterName { get; set; }
		/// <summary>
		/// Gets or sets a value indicating whether [filter selected].
		/// </summary>
		/// <value><c>true</c> if [filter selected]; otherwise, <c>false</c>.</value>
		bool FilterSelected { get; set; }
		/// <summary>
		/// Gets or sets the files count.
		/// </summary>
		/// <value>The files count.</value>
		int FilesCount { get; set; }
		/// <summary>
		/// Gets or sets the size of the files.
		/// </summary>
		/// <value>The size of the files.</value>
		string FilesSize { get; set; }
		/// <summary>
		/// Gets or sets the filter image.
		/// </summary>
		/// <value>The filter image.</value>
		Image FilterImage { get; set; }
		/// <summary>
		/// Gets or sets the filters extensions.
		/// </summary>
		/// <value>The filters extensions.</value>
		string FiltersExtensions { get; set; }
		/// <summary>
		/// Gets or sets the question mark X location.
		/// </summary>
		/// <value>The question mark X location.</value>
		int QuestionMarkXLocation { get; set; }
	}
}
