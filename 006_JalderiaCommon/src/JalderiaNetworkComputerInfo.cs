using System;

namespace Jalderia.Common {
    /// <summary>
    /// Same layout as JalderiaNetworkContainerInfo; keep both in step if either changes.
    /// </summary>
    [Serializable]
    public struct JalderiaNetworkComputerInfo {
        public Guid id;
        public RESOURCE_DISPLAYTYPE dt;
        public string LocalName;
        public string RemoteName;
        public string Comment;
    }
}
