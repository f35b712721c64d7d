using System;
namespace Jalderia.Base.Errors
{
	/// <summary>
	/// Id's for different subsystems 
	/// </summary>
	public static class WellKnownErrorSubsystems
	{
		/// <summary>
		/// A custom error identifier used for errors that occur within the JALDERIA services itself.
		/// </summary>
		public static readonly Guid Common = new Guid("692C64B6-9BCD-4AC4-ADA6-140259CCCE57");
		/// <summary>
		/// A custom error identifier used for errors that occur within the UFSD driver.
		/// </summary>
		public static readonly Guid Ufsd = new Guid("144F461A-0377-4403-8D78-F15AB1F255AF");
		/// <summary>
		/// Win32 error identifier.
		/// </summary>
		public static readonly Guid Win32 = new Guid("B3EDF2C4-5598-4941-89DD-64C4D8EAB03F");
		/// <summary>
		/// Linux error identifier.
		/// </summary>
		public static readonly Guid Linux = new Guid("E9479B7A-4EB1-4F80-B16D-50F13487CB80");
		/// <summary>
		/// Zlib error identifier.
		/// </summary>
		public static readonly Guid Zlib = new Guid("2BA6DB7F-77DF-44DB-B53E-6FC67CEEE7D0");
		/// <summary>
		/// Image manager error identifier.
		/// </summary>
		public static readonly Guid Imagemgm = new Guid("9BFB17FA-F8EF-4A6F-B508-8701B4D08C15");

		/// <summary>
		/// VIX error identifier.
		/// </summary>
		public static readonly Guid Vix = new Guid("BF69341E-A2B3-4BBE-AEA1-72A79703B0E6");

		/// <summary>
		/// JALDERIA Core error identifier.
		/// </summary>
		public static readonly Guid Jalderia = new Guid("22C50F8B-FBB1-414F-83CC-AEA6F891E31B");

		/// <summary>
		/// Socket error identifier.
		/// </summary>
		public static readonly Guid Socket = new Guid("2BEC2C5C-6978-48D1-8CD6-CF4305D2AC8D");
	}
}
