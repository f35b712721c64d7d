using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// NFS Stop Launch Backup Policy class.
	/// </summary>
	internal sealed class NfsStopLaunchBackupPolicy : NfsVirtualizationPolicy
	{
		/// <summary>
		/// Static type constructor.
		/// </summary>
		static NfsStopLaunchBackupPolicy()
		{
			// Raise this property in case when Storage object was changed
			InfrastructureObservableObject.AddRaisedProperties(typeof(NfsStopLaunchBackupPolicy));
		}

		/// <summary>
		/// Initializes new instance of NfsStopLaunchBackupPolicy
		/// </summary>
		/// <param name="infrastructure">Infrastructure.</param>
		public NfsStopLaunchBackupPolicy(Infrastructure infrastructure)
			: base(infrastructure, VirtualizationCommands.StopLaunchBackup)
		{ }
	}
}
