/*
 * Models a mail server's databases and mailboxes and turns them into a tree of meta items.
 * ExchangeServer.ToMetaItem makes the root and converts each database through the virtual
 * ToMetaItem, so mailbox databases add their mailboxes as a third level while plain databases add
 * none. Optional paths and the version become fields only when present.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Jalderia.Common;

namespace Jalderia.ObjectModel.Exchange
{
    [Serializable]
    public class ExchangeDatabase
    {
        public string Name;
        public Guid Guid;
        public string Path;
        public string LogPath;

        /// <summary>
        /// Overridden to return true by the mailbox subtype; ToMetaItem stores the result in a
        /// field, so the field follows the runtime type.
        /// </summary>
        public virtual bool IsMailboxDatabase()
        {
            return false;
        }

        public virtual JalderiaMetaItemInfo ToMetaItem()
        {
            // Ids use Guid format B, 32 hex digits in hyphenated groups inside braces. The item is
            // created as a container without subitems.
            var item = new JalderiaMetaItemInfo(JalderiaMetaItemSearchTypeId.EXCHANGE_DATABASE, 
                                           Guid.ToString("B"), 
                                           Name, 
                                           true, 
                                           false);
            // Path fields are skipped when null or empty, so a missing field means no path.
            if (!String.IsNullOrEmpty(Path))
                item.SetFieldValue(ExchangeMetaItem.MI_FIELD_DATABASE_PATH, Path.GetType(), Path);

            if (!String.IsNullOrEmpty(LogPath))
                item.SetFieldValue(ExchangeMetaItem.MI_FIELD_DATABASE_LOG_PATH, LogPath.GetType(), LogPath);

            item.SetFieldValue(ExchangeMetaItem.MI_FIELD_DATABASE_IS_MAILBOXDATABASE, typeof(bool), IsMailboxDatabase());

            // Subclasses will additionally fill in other fields
            return item;
        }
    }

    [Serializable]
    public class ExchangeMailboxDatabase : ExchangeDatabase
    {
        public IEnumerable<ExchangeMailbox> Mailboxes;

        public override bool IsMailboxDatabase()
        {
            return true;
        }

        public override JalderiaMetaItemInfo ToMetaItem()
        {
            var item = base.ToMetaItem();

            // Mailboxes is enumerated once by Any and again by Select, so a lazily computed
            // sequence runs twice. A null or empty sequence gives false and no subitems field.
            item.SetFieldValue(JalderiaMetaItemInfo.MI_FIELD_HAS_SUBITEMS, typeof(bool), (Mailboxes != null && Mailboxes.Any()));
            if (item.HasSubitems)
                // Fill in mailboxes
                item.SetFieldValue(JalderiaMetaItemInfo.MI_FIELD_SUBITEMS,
                                   typeof(JalderiaMetaItemInfo[]),
                                   Mailboxes.Select(mbx => mbx.ToMetaItem()).ToArray());

            return item;
        }
    }

    [Serializable]
    public class ExchangeMailbox
    {
        public string Name;
        public Guid Guid;

        public JalderiaMetaItemInfo ToMetaItem()
        {
            return new JalderiaMetaItemInfo(JalderiaMetaItemSearchTypeId.EXCHANGE_MAILBOX, 
                                       Guid.ToString("B"), 
                                       Name, 
                                       true, 
                                       false);
        }
    }

    [Serializable]
    public class ExchangeServer
    {
        public string ServerName;
        public string InstallationPath;
        public Version Version;
        public IEnumerable<ExchangeDatabase> Databases;

        public JalderiaMetaItemInfo ToMetaItem()
        {
            // The root's name is the application type's enum name; the server name goes to the
            // text.
            var item = new JalderiaMetaItemInfo(JalderiaMetaItemSearchTypeId.AGENT_APP, 
                                           Jalderia.Base.AgentApplicationType.Exchange.ToString(), 
                                           ServerName,
                                           true, 
                                           Databases != null && Databases.Any());

            // Each database converts through its virtual ToMetaItem, so mailbox databases bring
            // their mailboxes along.
            if (item.HasSubitems)
                // Fill in databases
                item.SetFieldValue(JalderiaMetaItemInfo.MI_FIELD_SUBITEMS, 
                                   typeof(JalderiaMetaItemInfo[]), 
                                   Databases.Select(db => db.ToMetaItem()).ToArray());

            if (Version != null)
                item.SetFieldValue(ExchangeMetaItem.MI_FIELD_AGENTAPP_VERSION, Version.GetType(), Version);

            // Unlike the database paths, an empty installation path is still stored; only null is
            // skipped.
            if (InstallationPath != null)
                item.SetFieldValue(ExchangeMetaItem.MI_FIELD_AGENTAPP_INSTALLATION_PATH, typeof(String), InstallationPath);

            return item;
        }
    }
}
