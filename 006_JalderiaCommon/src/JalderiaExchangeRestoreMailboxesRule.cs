/*
 * Serializable restore rule: database Guid, source mailboxes, target mailbox and target folder.
 */
namespace Jalderia.Common
{
    using System;

    [Serializable]
    public class JalderiaExchangeRestoreMailboxesRule
    {
        public Guid dbGuid;
        public string[] sourceMailboxes;
        public string targetMailbox;
        public string targetFolder;
    }
}
