using System;
using System.Linq;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent SharePointRestoreRule which is filled by client and recive as paclage with task
    /// </summary>
    [Serializable]
    public struct JalderiaSharePointRestoreRule
    {
        /// <summary>
        /// States that is SharePoint restore is multiserver (all SharePoint databases are restoring at all servers in restore process populated from server, which policy will restore) 
        /// or singleserver (databases are restoring as they are and restore process covers only step required by single server restore)
        /// </summary>
        public Boolean IsMultiServerRestore;
        /// <summary>
        /// Name of server where installed SharePoint Master 
        /// </summary>
        public String MasterComputerName;
        /// <summary>
        /// Stores affected component identifier.
        /// </summary>
        public Guid AppDataItemId;
        /// <summary>
        /// Store restored components identifiers.
        /// </summary>
        public String[] Components;
        /// <summary>
        /// Restore location for each component
        /// </summary>
        public String[] NewLocation;
    }

    
}
