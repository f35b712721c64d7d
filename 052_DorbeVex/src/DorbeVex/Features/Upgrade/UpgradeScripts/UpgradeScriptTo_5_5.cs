/*
 * Declares version 5.5 with an empty RunImpl, so this step changes neither the database nor any
 * files.
 */
using System;

namespace DorbeVex.Features.Upgrade.UpgradeScripts
{
    class UpgradeScriptTo_5_5 : UpgradeScriptSqlite
    {
        public UpgradeScriptTo_5_5(UpgradeCommandLine options) : base(options)
        {
        }

        protected override Version Version
        {
            get { return new Version(5, 5); }
        }

        protected override void RunImpl()
        {
        }
    }
}
