/*
 * Provides two thin views over the Exchange part of a policy: ExchangeProtection forwards to a
 * PhysicalBackupPolicy and ExchangeRecovery to a PhysicalRecoveryPolicy. Neither view keeps state
 * of its own, because every getter and setter reads or writes the wrapped policy directly. A
 * change made here lands on that policy object and is seen by any other code holding it.
 */
using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class ExchangeProtection
	{
		/// <summary>
		/// Supplied by internal code; every member dereferences it, so it must not be null.
		/// </summary>
		private readonly PhysicalBackupPolicy backupPolicy;

		internal ExchangeProtection(PhysicalBackupPolicy backupPolicy)
		{
			this.backupPolicy = backupPolicy;
		}

		public IEnumerable<MetaItemSelection<ExchangeMetaItemFields>> Selection
		{
			get
			{
				return backupPolicy.ExchangeSelection;
			}
			set
			{
				backupPolicy.ExchangeSelection = value;
			}
		}

		public bool UseReplica
		{
			get
			{
				return backupPolicy.ExchangeUseReplica;
			}
			set
			{
				backupPolicy.ExchangeUseReplica = value;
			}
		}

		public bool BlockRdnElm
		{
			get
			{
				return backupPolicy.BlockRdnElm;
			}
			set
			{
				backupPolicy.BlockRdnElm = value;
			}
		}
	}

	public sealed class ExchangeRecovery
	{
		/// <summary>
		/// Same pattern as the backup view: the dial-tone, RSG, mailbox and destination parameters
		/// and the selection all live on this policy, not on the view.
		/// </summary>
		private readonly PhysicalRecoveryPolicy recoveryPolicy;

		internal ExchangeRecovery(PhysicalRecoveryPolicy recoveryPolicy)
		{
			this.recoveryPolicy = recoveryPolicy;
		}

		public Exchange2K7DialToneParams Exchange2K7DialToneParams
		{
			get
			{
				return recoveryPolicy.Exchange2K7DialToneParams;
			}
			set
			{
				recoveryPolicy.Exchange2K7DialToneParams = value;
			}
		}

		public ExchangeRsgParams ExchangeToRsgParams
		{
			get
			{
				return recoveryPolicy.ExchangeToRsgParams;
			}
			set
			{
				recoveryPolicy.ExchangeToRsgParams = value;
			}
		}

		public ExchangeMailboxRecoveryParams MailboxRecoveryParams
		{
			get
			{
				return recoveryPolicy.ExchangeMailboxRecoveryParams;
			}
			set
			{
				recoveryPolicy.ExchangeMailboxRecoveryParams = value;
			}
		}

		public ExchangeRecoveryDestination RecoveryDestination
		{
			get
			{
				return recoveryPolicy.ExchangeRecoveryDestination;
			}
			set
			{
				recoveryPolicy.ExchangeRecoveryDestination = value;
			}
		}

		public IEnumerable<MetaItemSelection<ExchangeMetaItemFields>> Selection
		{
			get
			{
				return recoveryPolicy.ExchangeSelection;
			}
			set
			{
				recoveryPolicy.ExchangeSelection = value;
			}
		}

		public bool UseExistingLogs
		{
			get
			{
				return recoveryPolicy.ExchangeUseExistingLogs;
			}
			set
			{
				recoveryPolicy.ExchangeUseExistingLogs = value;
			}
		}
	}
}
