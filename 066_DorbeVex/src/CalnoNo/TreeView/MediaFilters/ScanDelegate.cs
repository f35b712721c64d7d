using System.Collections.Generic;

namespace CalnoNo.TreeView.MediaFilters
{
	/// <summary>
	/// A delegate that allows running media scan in another operation.
	/// </summary>
	/// <param name="media">A list of media to be scanned.</param>
	public delegate void ScanDelegate(List<Media> media);
}
