using System.IO;

using Jalderia.Base;
using Jalderia.Common;
using Jalderia.ObjectModel;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Searching;
using Jalderia.Sdk.Storages;
using SearchFilter = Jalderia.Sdk.Searching.SearchFilter<Jalderia.Base.ExchangeMetaItemFields>;
using SingleFilter = Jalderia.Sdk.Searching.SingleFilter<Jalderia.Base.ExchangeMetaItemFields>;

namespace Jalderia.Sdk.Directory.Policies
{
	/// <summary>
	/// This class defines the parameters required by Exchange to recover databases to new location.
	/// This is a simple wrapper for JalderiaExchangeRestoreToNewLocationRule.
	/// </summary>
	public class ExchangeRecoveryDestination
	{
		/// <summary>
		/// A struct rule held by value; the internal property hands out a copy.
		/// </summary>
		private JalderiaExchangeRestoreToNewLocationRule jalderiaExchangeRestoreToNewLocationRule;

		/// <param name="storageGroupName">This is a dummy parameter used for storing Storage Group in policy table.</param>
		/// <param name="systemFolderPath">Valid path of new location to which to recovery database files.</param>
		/// <param name="logFolderPath">Valid path of new location to which to recovery log files and system files.</param>
		/// <param name="moveMailboxes">Indicate if to move mailboxes to new location or not.</param>
		public ExchangeRecoveryDestination(string storageGroupName, string systemFolderPath, string logFolderPath, bool moveMailboxes)
		{
			jalderiaExchangeRestoreToNewLocationRule.name = storageGroupName;
			jalderiaExchangeRestoreToNewLocationRule.path1 = systemFolderPath;
			jalderiaExchangeRestoreToNewLocationRule.path2 = logFolderPath;
			jalderiaExchangeRestoreToNewLocationRule.enableMoveMailboxesToNewLocation = moveMailboxes;
		}

		public ExchangeRecoveryDestination(JalderiaExchangeRestoreToNewLocationRule jalderiaExchangeRestoreToNewLocationRule)
		{
			this.jalderiaExchangeRestoreToNewLocationRule = jalderiaExchangeRestoreToNewLocationRule;
		}

		public string StorageGroupName
		{
			get
			{
				return jalderiaExchangeRestoreToNewLocationRule.name;
			}
		}

		public string SystemFolderPath
		{
			get
			{
				return jalderiaExchangeRestoreToNewLocationRule.path1;
			}
		}

		public string LogFolderPath
		{
			get
			{
				return jalderiaExchangeRestoreToNewLocationRule.path2;
			}
		}

		public bool MoveMailboxes
		{
			get
			{
				return jalderiaExchangeRestoreToNewLocationRule.enableMoveMailboxesToNewLocation;
			}
		}

		internal JalderiaExchangeRestoreToNewLocationRule JalderiaExchangeRestoreToNewLocationRule
		{
			get
			{
				return jalderiaExchangeRestoreToNewLocationRule;
			}
		}
	}
}
