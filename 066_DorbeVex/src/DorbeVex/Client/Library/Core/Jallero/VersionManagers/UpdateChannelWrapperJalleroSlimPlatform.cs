using System;

using Ixvetor.SlimPlatform.Wrapper;

using Operations;

using Updater.Shared;






namespace DorbeVex.Client.Library.Core.Jallero.VersionManagers
{
	public class UpdateChannelWrapperJalleroSlimPlatform : UpdateChannelWrapper
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateChannelWrapperJalleroSlimPlatform()
		{
		}

		/// <summary>
		/// Name of product
		/// </summary>
		public override string ProductName
		{
			get { return"BaremetalSPPackage"; }
		}

		/// <summary>
		/// Gets the installed version of this product.
		/// </summary>
		/// <returns>Installed product version.</returns>
		public override Version GetInstalledProductVersion()
		{
			return Ixvetor.SlimPlatform.Wrapper.Tools.GetCurrentVersion();
		}

		/// <summary>
		/// Returns false when there is no update. Otherwise the result depends only on whether the
		/// libraries are already loaded into this process.
		/// </summary>
		public bool IsProcessRestartRequired(string accountName, int entityId)
		{
			var availableUpdate = FindUpdate(accountName, entityId, null);
			if (availableUpdate == null)
			{
				return false;
			}

			// Полная инициализация Jalleroa делает их неперезапускаемыми.
			return Ixvetor.SlimPlatform.Wrapper.Tools.LibsWasLoadedIntoCurrentProcess;
		}

		public override void PrepareForUpdate()
		{
			// Nothing to do
		}
	}
}
