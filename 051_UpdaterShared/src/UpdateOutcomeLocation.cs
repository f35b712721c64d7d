using System.Collections.Generic;

using VALSAFEN.Client.Core.Settings;

namespace Updater.Shared
{
	/// <summary>
	/// The folders an Updater outcome may travel through.
	/// </summary>
	public static class UpdateOutcomeLocation
	{
		/// <summary>One shared folder per machine, under the common application data directory.</summary>
		public static string Shared => UpdateOutcome.FolderIn(ApplicationSettings.CommonApplicationDataFolder);

		/// <summary>
		/// Every place an interactive user's process can reach — the machine's shared folder and the user's own
		/// temporary folder.
		/// </summary>
		public static IReadOnlyCollection<string> EverywhereAUserCanSee => new[] { Shared, UpdateOutcome.LegacyFolder };

		/// <summary>
		/// What the service's own process reads: the same shared folder the user's process writes.
		/// </summary>
		public static IReadOnlyCollection<string> EverywhereTheServiceCanSee => new[] { Shared };
	}
}
