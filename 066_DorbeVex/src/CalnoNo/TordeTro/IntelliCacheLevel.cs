namespace CalnoNo.TordeTro
{
	/// <summary>
	/// Summary description for IntelliCacheLevel.
	/// </summary>
	public enum IntelliCacheLevel
	{
		/// <summary>
		/// Explicit values keep the numbers stable when stored or sent.
		/// </summary>
		EntireFile = 0, BinaryCompression = 1 , IntelliCache = 2
	}
}
