using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Win32;

namespace Updater.Shared
{
	/// <summary>
	/// Reports whether a product is installed, by the Windows uninstall entries.
	/// </summary>
	/// <remarks>
	/// Both the 64-bit and the 32-bit registry views are read, so that entries written by either kind of installer
	/// are found.
	/// </remarks>
	public class UninstallRegistryProductLocator : IInstalledProductLocator
	{
		private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		private const string DisplayNameValue = "DisplayName";

		/// <summary>
		/// The 64-bit view comes first; on a 32-bit system both views read the same key, so an
		/// entry may be seen twice, which Any tolerates.
		/// </summary>
		private static readonly RegistryView[] Views = { RegistryView.Registry64, RegistryView.Registry32 };

		public bool IsInstalled(IEnumerable<string> displayNameMarkers)
		{
			// Empty markers are dropped because IndexOf with an empty string always matches, which
			// would report every machine as having the product.
			var markers = (displayNameMarkers ?? Enumerable.Empty<string>()).Where(marker => !string.IsNullOrEmpty(marker)).ToArray();
			// With no usable marker, nothing is reported installed and the registry is not read.
			if (markers.Length == 0)
				return false;

			// Matching is by substring, ignoring case, and stops at the first hit because
			// enumeration is lazy.
			return EnumerateDisplayNames().Any(displayName => markers.Any(marker => displayName.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0));
		}

		private static IEnumerable<string> EnumerateDisplayNames()
		{
			foreach (var view in Views)
			{
				using (var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
				using (var uninstallKey = baseKey.OpenSubKey(UninstallKeyPath))
				{
					// A view with no uninstall key is skipped rather than treated as an error.
					if (uninstallKey == null)
						continue;

					foreach (var subKeyName in uninstallKey.GetSubKeyNames())
					{
						var displayName = TryReadDisplayName(uninstallKey, subKeyName);
						if (!string.IsNullOrEmpty(displayName))
							yield return displayName;
					}
				}
			}
		}

		private static string TryReadDisplayName(RegistryKey uninstallKey, string subKeyName)
		{
			try
			{
				using (var entry = uninstallKey.OpenSubKey(subKeyName))
					return entry?.GetValue(DisplayNameValue) as string;
			}
			catch (Exception)
			{
				// A single unreadable entry must not hide the rest of the register.
				return null;
			}
		}
	}
}
