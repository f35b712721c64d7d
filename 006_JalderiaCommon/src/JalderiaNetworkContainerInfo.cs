using System;

namespace Jalderia.Common {
    /// <summary>
    /// Mirrors JalderiaNetworkComputerInfo field for field.
    /// </summary>
    [Serializable]
    public struct JalderiaNetworkContainerInfo {
        public Guid id;
        public RESOURCE_DISPLAYTYPE dt;
        public string LocalName;
        public string RemoteName;
        public string Comment;
    }
}
