using System.Globalization;
using VALSAFEN.Client.Core.Localization;
using VALSAFEN.Client.Core.Settings;

// DorbeVex.Common.Settings: the later split of 017's DorbeVex.Common.AppSettings into groups,
// which the first commit does not hold. Only the members CalnoNo calls.
namespace DorbeVex.Common.Settings
{
	public static class Application
	{
		public static string ApplicationCaption { get { return ApplicationSettings.ApplicationCaption; } }

		/// <summary>
		/// The specific culture (dates, day names) of the language the application runs in.
		/// </summary>
		public static CultureInfo GetSpecificCulture()
		{
			return CultureInfo.CreateSpecificCulture(LocalizationManager.GetApplicationCulture().Name);
		}
	}

	/// <summary>
	/// The fixed display formats of AppSettings ('/' becomes the culture's date separator).
	/// </summary>
	public static class Formatting
	{
		public static string ShortDateFormat { get { return "MM/dd/yyyy"; } }

		public static string TimeFormat { get { return "hh:mm tt"; } }
	}
}
