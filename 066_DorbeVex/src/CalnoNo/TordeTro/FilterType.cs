namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for FilterType.
	/// </summary>
	public enum FilterType
	{
		/// <summary>
		/// NoFilter is zero, so a default value applies no filter.
		/// </summary>
		NoFilter,
		IncludeFile,
		ExcludeFile
	}
}
