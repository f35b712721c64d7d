using System;
using Jalderia.Common;

namespace DorbeVex.Client.Library.Core.Jallero
{
    /// <summary>
    /// The installed Jalderia engine's version, as the Jalderia layer's version manager reports it.
    /// </summary>
    public static class JalleroHelper
    {
        /// <summary>Null when the engine reports no version (nothing installed or not initialized).</summary>
        public static Version GetJalderiaVersion()
        {
            Version version;
            return Version.TryParse(JalderiaVersionManager.GetJalderiaVersion(), out version) ? version : null;
        }
    }
}
