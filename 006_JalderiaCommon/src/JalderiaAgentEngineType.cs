using System;


namespace Jalderia.Common
{
    /// <summary>
    /// Identifies engine modules in JALDERIA agent configuration database.
    /// </summary>
    [Serializable]
    public enum JalderiaAgentEngineType : uint
    {
        /// <summary>
        /// Driver management and live backup framework.
        /// </summary>
        Hdm = 1000,

        /// <summary>
        /// Volume Shadow Copy Service support.
        /// </summary>
        Vss = 1001,

        /// <summary>
        /// Virtual Image backup support.
        /// </summary>
        Vim = 1002
    }
}
