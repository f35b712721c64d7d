using System;
using System.Collections.Generic;
using System.Threading;

using Operations;

namespace Updater.Shared
{
	/// <summary>
	/// Delivers the Cove agent.
	/// </summary>
	public class CoveUpdateChannelWrapper : UpdateChannelWrapper
	{
		/// <summary>Returned when Cove is already installed, so that the client stores a version it is no longer offered.</summary>
		private static readonly Version AlreadyInstalled = new Version(int.MaxValue, int.MaxValue);

		/// <summary>Returned when Cove is not installed, so that the client stores a version it is offered at once.</summary>
		private static readonly Version NotInstalled = new Version(0, 0);

		/// <summary>
		/// Recognises Cove's agent among the uninstall entries by what it calls itself.
		/// </summary>
		private static readonly string[] DefaultDisplayNameMarkers = { "Backup Manager", "Cove Data Protection" };

		private readonly IInstalledProductLocator _installedProducts;
		private readonly IReadOnlyCollection<string> _displayNameMarkers;

		public CoveUpdateChannelWrapper()
			: this(new UninstallRegistryProductLocator(), DefaultDisplayNameMarkers)
		{
		}

		public CoveUpdateChannelWrapper(
			IInstalledProductLocator installedProducts,
			IReadOnlyCollection<string> displayNameMarkers)
		{
			// Both dependencies are required; the default constructor supplies the registry
			// locator and the built-in markers.
			_installedProducts = installedProducts ?? throw new ArgumentNullException("installedProducts");
			_displayNameMarkers = displayNameMarkers ?? throw new ArgumentNullException("displayNameMarkers");
		}

		public override string ProductName { get; } = "Cove";

		/// <summary>
		/// Whether the installation package for Cove is ready to be delivered.
		/// </summary>
		public static bool IsDeliverySupported => false;

		/// <summary>
		/// Reports whether the agent is already present rather than a real version: the highest possible version
		/// when it is, and 0.0 when it is not.
		/// </summary>
		public override Version GetInstalledProductVersion()
		{
			// Either fixed value compares against any real offered version:
			// int.MaxValue.int.MaxValue is never below it and 0.0 is never above it.
			return IsCoveInstalled() ? AlreadyInstalled : NotInstalled;
		}

		/// <summary>
		/// Starts the update process only when this build delivers Cove and the agent is not yet installed.
		/// </summary>
		public override void CheckAndStartUpdateProcess(
			string accountName,
			int entityId,
			Version targetVersion,
			CancellationToken cancel)
		{
			// While delivery is off, the installed check and the base channel are never reached.
			if (!IsDeliverySupported)
			{
				Log.Info(
					"This build does not deliver Cove, nothing was read from the channel.");
				return;
			}

			using (var operation = this.Operation(0L, "CheckAndStartUpdateProcess"))
			{
				// Checked again just before delivery, so an agent installed since the version was
				// reported is not delivered a second time.
				if (IsCoveInstalled())
				{
					operation.Info(
						"Cove is already installed on this machine, delivery skipped.");
					return;
				}

				base.CheckAndStartUpdateProcess(accountName, entityId, targetVersion, cancel);
			}
		}

		public override void PrepareForUpdate()
		{
		}

		/// <summary>
		/// True when any uninstall entry's display name contains one of the markers.
		/// </summary>
		public bool IsCoveInstalled()
		{
			return _installedProducts.IsInstalled(_displayNameMarkers);
		}
	}
}
