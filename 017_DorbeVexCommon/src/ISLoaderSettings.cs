using System.Drawing;
using System.Runtime.InteropServices;

namespace DorbeVex.Common
{
	/// <summary>
	/// The COM interface of SLoaderSettings: with ClassInterfaceType.None it is all that the
	/// unmanaged loader sees of the class.
	/// </summary>
	[ComVisible(true)]
	public interface ISLoaderSettings
	{
		string MainIcon { get; }
		string Background { get; }
		Color TextColor { get; }
		string AllRightsReservedText { get; }
		string CopyrightText { get; }
		bool DisplayVersion { get; }
		string CheckNetFramework { get; }
		string CheckNetFrameworkErrorMessage { get; }
		string LinkTables { get; }
		string LinkTablesErrorMessage { get; }
		string CompactDatabases { get; }
		string LaunchFile { get; }
		string InvalidValsafenFileErrorMessage { get; }
	}
}
