/*
 * Describes the PC client's update channel: the constructor supplies the base URI, the product
 * name appends BuildType, and the installed version is that of the assembly holding the runtime
 * type; PrepareForUpdate does nothing.
 */
using System;
using System.Diagnostics;
using Updater.Shared;

namespace VALSAFEN.UpdateNotifier
{
	public class PCClientUpdateChannelWrapper : UpdateChannelWrapper
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private readonly Uri m_UpdateChannelUrl;

		public PCClientUpdateChannelWrapper(Uri updateChannelUrl)
		{
			m_UpdateChannelUrl = updateChannelUrl;
		}

		public override string ProductName => $"PCClient{BuildType}";

		public override Uri BaseUri => m_UpdateChannelUrl;

		public override Version GetInstalledProductVersion()
		{
			return GetType().Assembly.GetName().Version;
		}

		public override void PrepareForUpdate()
		{
			// nothing
		}
	}
}
