using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent SqlServerRestoreRule which is filled by client and recive as paclage with task
    /// </summary>
    [Serializable]
    public struct JalderiaSqlServerRestoreRule
    {
        /// <summary>
        /// Database Instance Name
        /// </summary>
        public string SqlServerInstanceName;
        /// <summary>
        /// Backuped Database Name
        /// </summary>
        public string DbName;
        /// <summary>
        /// Restore Database Instance Name
        /// </summary>
        public String NewSqlServerName;
        /// <summary>
        /// Restore Database Name
        /// </summary>
        public String NewDbName;
        /// <summary>
        /// Restore Database Location
        /// </summary>
        public String NewLocation;
        /// <summary>
        /// WITH MOVE settins for restore
        /// </summary>
        public String[] With_Move;

    }
}
