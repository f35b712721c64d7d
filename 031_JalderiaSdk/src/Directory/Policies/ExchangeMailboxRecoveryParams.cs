using System;
using System.Linq;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
    /// <summary>
	/// The object defining Exchange message recovery parameters.
	/// </summary>
    public class ExchangeMailboxRecoveryParams
    {
        /// <summary>
		/// Database GUID where the selected mailboxes are to be restored. If this property is null,
		/// The database is selected by the system based on the available space and EMC settings.
		/// </summary>
        public System.Guid DatabaseGuid;
        /// <summary>
		/// Array of primary smtp addresses or GUIDs for the mailboxes to be recovered.
		/// </summary>
        public string[] SourceMailboxes;
        /// <summary>
		/// Primary smtp address or GUID for the recovery mailbox where messages from source mailbox should be placed.
		/// May be null.
		/// </summary>
        public string TargetMailbox;
        /// <summary>
		/// Folder name in the recovery mailbox where recovered messages from all source mailboxes must be placed.
		/// If specified, all source mailboxes recovered messages will be placed
		/// into this folder of recovery mailbox preserving source folders hierarchy.
		/// If this property is null, restored messages will be placed into a subfolder in the recovery mailbox Recoverable Items
		/// folder with the same name as the corresponding source mailbox primary smtpaddress. 
		/// If provided folder doesn't exist in the recovery mailbox, it will be created.
		/// </summary>
        public string TargetFolder;

        /// <summary>
        /// Set only by the internal constructor; stays null when the public parameterless
        /// constructor is used.
        /// </summary>
        private readonly JalderiaExchangeRestoreMailboxesRule jalderiaExchangeRestoreMailboxesRule;
		
        /// <summary>
        /// Leaves the wrapped rule null; the public fields are filled by the caller.
        /// </summary>
        public ExchangeMailboxRecoveryParams()
		{}

        /// <summary>
        /// Wraps an existing native rule so callers inside the assembly can read it back through
        /// JalderiaExchangeRestoreMailboxesRule.
        /// </summary>
        internal ExchangeMailboxRecoveryParams(JalderiaExchangeRestoreMailboxesRule jalderiaExchangeRestoreMailboxesRule)
		{
			this.jalderiaExchangeRestoreMailboxesRule = jalderiaExchangeRestoreMailboxesRule;
		}

        internal JalderiaExchangeRestoreMailboxesRule JalderiaExchangeRestoreMailboxesRule
		{
			get { return jalderiaExchangeRestoreMailboxesRule; }
		}
	}
}
