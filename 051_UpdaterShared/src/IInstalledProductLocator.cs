using System.Collections.Generic;

namespace Updater.Shared
{
	/// <summary>
	/// Reports whether a product is already installed on this machine.
	/// </summary>
	public interface IInstalledProductLocator
	{
		/// <summary>
		/// An empty or null set of markers finds nothing.
		/// </summary>
		bool IsInstalled(IEnumerable<string> displayNameMarkers);
	}
}
