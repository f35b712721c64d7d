/*
 * Serializable meta item whose search type is fixed to the backup-set id; the name, text,
 * container flag and subitems flag pass straight to the base.
 */
using System;

using Jalderia.Common;

namespace Jalderia.ObjectModel.GranularRecovery
{
    [Serializable]
    public class BackupSetMetaItem : JalderiaMetaItemInfo
    {
        public BackupSetMetaItem(String name, String text, bool container, bool hasSubitems)
            : base(JalderiaMetaItemSearchTypeId.GRT_BACKUP_SET, name, text, container, hasSubitems)
        {
        }
    }
}
