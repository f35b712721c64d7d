/*
 * Below version 5.2.4, adds two indexes on SvHashes, one on Timestamp in descending order and one
 * on Path in ascending order. IF NOT EXISTS lets the statement run again without error when either
 * index is already present.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_2_4 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_2_4(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 2, 4); }
        }

        protected override void RunImpl()
        {
            if (StorageDbVersion() < Version)
            {
                StorageDb.ExecuteNonQuery(
@"
CREATE INDEX if not exists [SvHashesTimestampIndex] ON [SvHashes] (
[Timestamp] DESC
);

CREATE INDEX if not exists [SvHashesPathIndex] ON [SvHashes] (
[Path] ASC
);
");
            }
        }
    }
}
