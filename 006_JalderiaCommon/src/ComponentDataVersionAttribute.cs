using System;

namespace Jalderia.Common
{
	/// <summary>
	/// Defines components internal data version
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public class ComponentDataVersionAttribute : Attribute
	{
		/// <summary>
		/// Data older than MinimalSupportedVersion needs conversion. For (5, 3), versions 3 to 5
		/// are read as they are and 2 or lower must be converted. The one-argument form sets the
		/// minimum to 0.
		/// </summary>
		public readonly int MinimalSupportedVersion;
		public readonly int CurrentVersion;

		/// <summary>
		/// Internal data version declaration
		/// </summary>
		/// <param name="currentVersion">Current data version</param>
		/// <param name="minimalSupportedVersion">Minimal supported data version, lower data versions needes to be converted</param>
		public ComponentDataVersionAttribute(int currentVersion, int minimalSupportedVersion)
		{
			this.CurrentVersion = currentVersion;
			this.MinimalSupportedVersion = minimalSupportedVersion;
		}

		/// <summary>
		/// Internal data version declaration, no supported version need to be converted
		/// </summary>
		/// <param name="currentVersion">Current data version</param>
		public ComponentDataVersionAttribute(int currentVersion)
			:this(currentVersion, 0)
		{
			
		}
	}
}
