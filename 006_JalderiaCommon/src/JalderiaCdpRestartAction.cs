using System;

namespace Jalderia.Common
{
    [Serializable]
    public enum JalderiaCdpRestartAction
    {
        // agent returns this value at SV.DoSync, if agent SV.DriverState
        // not corresponds one of expected values
        FullBackup,
        /// <summary>
        /// FullBackup = 0 and IteIncrement = 1, assigned implicitly.
        /// </summary>
        IteIncrement,

        /// <summary>
        /// Value 2, assigned implicitly.
        /// </summary>
        DriverSupport,
    }
}
