/*
 * Exposes loader-screen settings to COM clients as read-only properties. Each getter forwards to a
 * static AppSettings value on every read, so nothing is cached and the object holds no state of
 * its own.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace DorbeVex.Common
{
	/// <summary>
	/// The fixed Guid keeps the COM class identity stable. ClassInterfaceType.None means COM
	/// callers reach these members only through ISLoaderSettings, so a member added here but not to
	/// that interface stays invisible to them.
	/// </summary>
	[Guid("571705C0-0509-11E0-B88E-001D60AF2322")]
	[ComVisible(true)]
	[ClassInterface(ClassInterfaceType.None)]
	public class SLoaderSettings : ISLoaderSettings
	{
		#region ISLoaderSettings Members

		public string MainIcon
		{
			// Read each time the property is accessed, so a changed AppSettings value shows up on
			// the next call.
			get { return AppSettings.LoaderMainIcon; }
		}

		public string Background
		{
			get { return AppSettings.LoaderBackground; }
		}

		public Color TextColor
		{
			get { return AppSettings.LoaderTextColor; }
		}

		public string AllRightsReservedText
		{
			get { return AppSettings.LoaderAllRightsReservedText; }
		}

		public string CopyrightText
		{
			get { return AppSettings.LoaderCopyrightText; }
		}

		public bool DisplayVersion
		{
			get { return AppSettings.LoaderDisplayVersion; }
		}

		public string CheckNetFramework
		{
			get { return AppSettings.LoaderCheckNetFramework; }
		}

		public string CheckNetFrameworkErrorMessage
		{
			get { return AppSettings.LoaderCheckNetFrameworkErrorMessage; }
		}

		public string LinkTables
		{
			get { return AppSettings.LoaderLinkTables; }
		}

		public string LinkTablesErrorMessage
		{
			get { return AppSettings.LoaderLinkTablesErrorMessage; }
		}

		public string CompactDatabases
		{
			get { return AppSettings.LoaderCompactDatabases; }
		}

		public string LaunchFile
		{
			get { return AppSettings.LoaderLaunchFile; }
		}

		public string InvalidValsafenFileErrorMessage
		{
			get { return AppSettings.LoaderInvalidValsafenFileErrorMessage; }
		}

		#endregion
	}
}
