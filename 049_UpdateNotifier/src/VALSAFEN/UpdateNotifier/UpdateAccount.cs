using System;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.UpdateNotifier
{
	/// <summary>
	/// A signed-in account of this device with the update channel the server names for it and the version that
	/// channel offers (null when none is newer).
	/// </summary>
	public class UpdateAccount
	{
		public UpdateAccount(Account account, Uri updateChannelBaseUrl, Version targetVersion)
		{
			Account = Guard.AgainstNull(account, nameof(account));
			UpdateChannelBaseUrl = updateChannelBaseUrl;
			TargetVersion = targetVersion;
		}

		public Account Account { get; }

		/// <summary>
		/// The account's entity, which the updater's entity gate takes.
		/// </summary>
		public int EntityIds => Account.EntityId;

		public Uri UpdateChannelBaseUrl { get; }

		public Version TargetVersion { get; }
	}
}
