namespace Updater.Shared
{
	/// <summary>
	/// The reasons the server gives for not offering an update, in the host's own order.
	///
	/// The names travel with the verdict, so that a caller can act on a block without matching the text a
	/// technician was shown.
	/// </summary>
	/// <remarks>
	/// The order is the server's. Do not reorder or renumber.
	/// </remarks>
	public enum UpdateGate
	{
		/// <summary>The build type is not one this client is offered.</summary>
		BuildType,

		/// <summary>The running client is outside the range the target allows.</summary>
		ClientVersionRange,

		/// <summary>The host operating system is not one the target lists.</summary>
		HostOS,

		/// <summary>The machine's .NET runtime is below what the target requires.</summary>
		DotNet,

		/// <summary>The entity satisfies none of the target's entity conditions.</summary>
		Entity,

		/// <summary>The account name matches none of the target's name-mask patterns.</summary>
		AccountNameMask,

		/// <summary>The account name hashes to the wrong bucket for the target's rollout.</summary>
		AccountNameHashcode,

		/// <summary>
		/// The build is hidden from this client until a date, reported on <see cref="UpdateVerdict"/> as
		/// <c>AvailableFrom</c>.
		/// </summary>
		AvailableFrom,

		/// <summary>
		/// Auto-upgrade is switched off on the server.
		/// </summary>
		AutoUpgradeDisabled,

		/// <summary>The client could not authenticate itself.</summary>
		Authentication,

		/// <summary>The host could not be reached.</summary>
		NoInternet,

		/// <summary>Backups are running, and the host will not start an update over them.</summary>
		BackupQueuePause
	}
}
