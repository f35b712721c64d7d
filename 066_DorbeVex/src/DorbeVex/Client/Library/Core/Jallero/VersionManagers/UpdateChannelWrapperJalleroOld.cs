using System;

using DorbeVex.Client.Library.Core.Jallero;






namespace DorbeVex.Client.Library.Core.Jallero.VersionManagers
{
	/// <summary>
	/// Update channel for the package named "JalderiaPackageOld". Its version comes from JalleroHelper,
	/// and nothing has to be closed before an update.
	/// </summary>
	public class UpdateChannelWrapperJalleroOld : Updater.Shared.UpdateChannelWrapper
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public UpdateChannelWrapperJalleroOld()
		{
		}

		/// <summary>
		/// Name of product
		/// </summary>
		public override string ProductName
		{
			get { return"JalderiaPackageOld"; }
		}

		/// <summary>
		/// Gets the installed version of this product.
		/// </summary>
		/// <returns>Installed product version.</returns>
		public override Version GetInstalledProductVersion()
		{
			return JalleroHelper.GetJalderiaVersion();
		}

		public override void PrepareForUpdate()
		{
			// Nothing to do
		}
	}
}
