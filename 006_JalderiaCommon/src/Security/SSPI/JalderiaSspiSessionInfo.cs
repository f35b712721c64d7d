using System;

namespace Jalderia.Common.Security.SSPI
{
    public class JalderiaSspiSessionInfo
    {
        /// <summary>
        /// Key for the per-session server cache in JalderiaSspiAuthorisator.
        /// </summary>
        public Guid Id;

        public string PackageName;
        public string PrincipalName;
    }
}
