using System;

namespace Jalderia.Common.GranularRecovery
{
    /// <summary>
    /// Identifier of application type
    /// </summary>
    public enum ApplicationType: Int64
    {
        /// <summary>
        /// None is 0, so an unset value selects no application.
        /// </summary>
        None = 0,
        Exchange = 0x1L,
    }
}
