using System;

namespace Jalderia.Common
{
    /// <summary>
    /// Specifies application identification and version information.
    /// </summary>
    [Serializable]
    public struct JalderiaApplicationInfo
    {
        /// <summary>
        /// Application backup plugin type.
        /// </summary>
        public JalderiaAgentApplicationType type;

        /// <summary>
        /// Application product name.
        /// </summary>
        public string name;

        /// <summary>
        /// Application version.
        /// </summary>
        public int version;
    }
}
