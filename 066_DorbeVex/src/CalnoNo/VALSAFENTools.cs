using System;
using System.Globalization;

using VALSAFEN.Client.Core.Settings;

// The old VALSAFENTools library of the CalnoNo client (its settings and install paths), which the
// first commit does not hold: the members CalnoNo calls, read from the application's settings.
namespace VALSAFENTools
{
	public static class AppSettings
	{
		/// <summary>
		/// The culture of the texts: appSettings "Culture", else the user's UI culture.
		/// </summary>
		public static CultureInfo Culture
		{
			get {
				string name = ApplicationSettings.GetSettings(null, "Culture");
				return string.IsNullOrEmpty(name) ? CultureInfo.CurrentUICulture : CultureInfo.GetCultureInfo(name);
			}
		}

		public static bool EnableAutoUpdate { get { return GetBool("EnableAutoUpdate", false); } }

		public static bool EncryptPassword { get { return GetBool("EncryptPassword", true); } }

		public static string ApplicationName { get { return DorbeVex.Common.AppSettings.ApplicationName; } }

		public static string ApplicationCaption { get { return DorbeVex.Common.AppSettings.ApplicationCaption; } }

		public static string UrlUpgrade { get { return DorbeVex.Common.AppSettings.UrlUpgrade; } }

		public static string DefaultRecoveryFolder { get { return DorbeVex.Common.AppSettings.DefaultRecoveryFolder; } }

		/// <summary>
		/// appSettings "CreateAccountWithCustomerType": new accounts are created with the
		/// CustomerTypeCode.
		/// </summary>
		public static bool CreateAccountWithCustomerType { get { return GetBool("CreateAccountWithCustomerType", false); } }

		public static string CustomerTypeCode { get { return ApplicationSettings.CustomerTypeCode; } }

		/// <summary>
		/// appSettings "ServerOverride" replaces the server address the web service named; without
		/// it the address stays.
		/// </summary>
		public static string GetServerOverride(string address)
		{
			string server = ApplicationSettings.GetSettings(null, "ServerOverride");
			return string.IsNullOrEmpty(server) ? address : server;
		}

		static bool GetBool(string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(ApplicationSettings.GetSettings(null, key), out value) ? value : defaultValue;
		}
	}

	public static class Services
	{
		/// <summary>
		/// The folder the client is installed in (config.xml, dbConfig.mdb and Logs beside it).
		/// </summary>
		public static string VALSAFENApplicationPath { get { return ApplicationSettings.ApplicationFolder; } }

		public static string CurrentVersion { get { return ApplicationSettings.VersionString; } }

		public static DateTime GetRandomTime(DateTime start, DateTime finish)
		{
			return DorbeVex.Common.Services.GetRandomTime(start, finish);
		}
	}

	/// <summary>
	/// The library's images: the application icon of the tray and windows (a system icon stands in,
	/// the library's own image is not in the first commit).
	/// </summary>
	public static class ImageResource
	{
		public static System.Drawing.Icon AppIcon
		{
			get { return System.Drawing.SystemIcons.Application; }
		}
	}
}
