/*
 * Lists four update stage values, numbered 0 to 3 by declaration order.
 */
namespace Updater.Shared
{
	public enum UpdaterStages
	{
		CheckingVersion,
		UpdateStarted,
		Downloading,
		ApplyingUpdate
	}
} 
