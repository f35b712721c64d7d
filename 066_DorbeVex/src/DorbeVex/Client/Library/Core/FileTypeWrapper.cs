using System;

namespace DorbeVex.Client.Library.Core
{
	#region FileTypeWrapper

	/// <summary>
	/// Wraps a file extension and its display text for a combobox, sorted by that text.
	/// </summary>
	public class FileTypeWrapper: IComparable
	{
		//store the description and the extension as public.
		public string FileExt       = string.Empty;
		public string FileDescription = string.Empty;

		
		//Initiate the private and public properties 
		public FileTypeWrapper(String FileExt, string FileDescription)	
		{
			this.FileExt	= FileExt;
			//When storing the data, concatenate the str. with the filter str.
			this.FileDescription = FileDescription + " (*" + this.FileExt + ")";
		}

		/// <summary>
		/// Display text in the winform combobox
		/// </summary>
		/// <returns>Description Text</returns>
		public override string ToString()
		{
			return FileDescription;
		}

		/// <summary>
		/// Compare method of Icomparable interface used to sort the loaded types
		/// </summary>
		/// <param name="o">File Type Wrapper object</param>
		/// <returns>sorted 'File Description' string</returns>
		int IComparable.CompareTo(object o)
		{
			// Case-insensitive sort by display text; comparing with anything other than a
			// FileTypeWrapper throws an invalid cast exception.
			return String.Compare(this.FileDescription, ((FileTypeWrapper)o).FileDescription, true);
		}
	}

	#endregion
}
