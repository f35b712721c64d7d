using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Represent volume protection rule which is filled by client and recive as paclage with task.
    /// Protect volume or some files on volume
    /// </summary>
    [Serializable]
    public struct JalderiaVolumeProtectionRule
    {
        /// <summary>
        /// State if you want to backup only some files on this volume
        /// </summary>
        public string[] itemPath;
        /// <summary>
        /// Flag that is system level file IO should be used
        /// </summary>
        public Boolean fileSios;
        /// <summary>
        /// Storage permanent id where to backup volume or files
        /// </summary>
        public Guid storageId; 
    };
}
