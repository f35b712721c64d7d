using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent SqlServerProtectionRule which is filled by client and recive as package with task
    /// </summary>
    [Serializable]
    public struct JalderiaSqlServerProtectionRule
    {
        /// <summary>
        /// Database Instance Name
        /// </summary>
        public string sqlServerInstanceName;
        /// <summary>
        /// Databases names
        /// </summary>
        public string[] databases;
    }
}
