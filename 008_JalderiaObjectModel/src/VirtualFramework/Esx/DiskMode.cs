#region using

using System.ComponentModel;

#endregion

namespace Jalderia.ObjectModel.VirtualFramework.Esx
{
	/// <summary>
	/// The Description strings hold the hypervisor spelling of each mode. Unknown maps to an empty
	/// string, which keeps it apart from the real modes.
	/// </summary>
	public enum DiskMode
	{
		/// <summary>
		/// Unknown mode
		/// </summary>
		[Description( "" )]
		Unknown,
		/// <summary>
		/// Persistent mode
		/// </summary>
		[Description( "persistent" )]
		Persistent,
		/// <summary>
		/// Independent with persistent changes
		/// </summary>
		[Description( "independent_persistent" )]
		IndependentPersistent,
		/// <summary>
		/// Independent with non persistent changes
		/// </summary>
		[Description( "independent_nonpersistent" )]
		IndependentNonPersistent
	}
}
