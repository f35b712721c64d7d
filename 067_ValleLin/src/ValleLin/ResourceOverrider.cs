namespace ValleLin
{
	/// <summary>
	/// Called once by ValleLinContext before the client is set up. Its single caller, its name and
	/// the files beside it do not say which resource managers it replaces or with what (no resource
	/// class in the libraries has a settable manager, and the edition builds' texts share no key
	/// with them), so it changes none: the embedded texts are used as they are.
	/// </summary>
	internal static class ResourceOverrider
	{
		public static void OverrideResourceManagers()
		{
		}
	}
}
