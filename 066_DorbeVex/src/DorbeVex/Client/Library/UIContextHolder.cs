namespace DorbeVex.Client.Library
{
	/// <summary>
	/// The running client's context (067's ValleLinContext), set once by the start before the
	/// message loop runs; the home page's view models (039) reach the host's options, set-up wizards
	/// and home window through it.
	/// </summary>
	public static class UIContextHolder
	{
		public static IContext Context { get; set; }
	}
}
