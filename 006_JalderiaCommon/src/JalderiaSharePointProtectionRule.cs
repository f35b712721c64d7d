using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent SharePointProtectionRule which is filled by client and recive as paclage with task
    /// </summary>
    [Serializable]
    public struct JalderiaSharePointProtectionRule
    {
        /// <summary>
        /// States that is SharePoint policy is multiserver (all SharePoint server will be finded and maybe backuped) or singleserver (only current SharePoint server will be backuped)
        /// </summary>
        public Boolean IsMultiServerBackup;
        /// <summary>
        /// Port of the SharePoint server used by the rule.
        /// </summary>
        public int port;
        /// <summary>
        /// Name of server where installed SharePoint Master 
        /// </summary>
        public String MasterComputerName;
        /// <summary>
        /// Database ids param
        /// Guid.Empty - when policy will paried with JalderiaPolicyGenericDiskPairig object
        /// </summary>
        public Guid AppDataItemId;
    }
}
