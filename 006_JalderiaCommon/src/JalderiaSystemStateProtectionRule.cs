using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent file which is filled by client and recive as paclage with task
    /// </summary>
    /// 
    [Serializable]
    public struct JalderiaSystemStateProtectionRule
    {
        /// <summary>
        /// State that is system state will be protected
        /// </summary>
        public Boolean systemState;
        /// <summary>
        /// State that is system volume will be protected
        /// </summary>
        public Boolean systemVolume;
        /// <summary>
        /// Storage guid where to backup system state files
        /// </summary>
        public Guid storageId;
    };
}
