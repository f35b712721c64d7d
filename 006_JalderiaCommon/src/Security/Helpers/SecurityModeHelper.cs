/*
 * Extension helpers on SecurityMode for mode checks, port selection and the order in which modes
 * are retried.
 */
using System;
using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Common.Security.Helpers
{
    public static class SecurityModeHelper
    {
        public static bool IsSecurityEnabled(this SecurityMode securityMode)
        {
            return securityMode != SecurityMode.Off;
        }

        public static bool IsJalderiaNative(this SecurityMode securityMode)
        {
            return securityMode == SecurityMode.Native;
        }

        public static bool IsMicrosoftBased(this SecurityMode securityMode)
        {
            return securityMode == SecurityMode.Microsoft;
        }

        /// <summary>
        /// Example: Microsoft with ports 1, 2 and 3 returns 2. An undefined mode throws
        /// NotSupportedException.
        /// </summary>
        public static int SelectPort(this SecurityMode mode, int securePort, int secureAdProt, int defaultPort)
        {
            switch (mode)
            {
                case SecurityMode.Off: return defaultPort;
                case SecurityMode.Microsoft: return secureAdProt;
                case SecurityMode.Native: return securePort;
                default: throw new NotSupportedException(string.Format("SecurityMode: {0}", mode));
            }
        }

        /// <summary>
        /// Puts the given mode first, followed by the other two in the order Off, Native,
        /// Microsoft. Example: Native yields Native, Off, Microsoft. An undefined mode is not
        /// removed from the list, so four entries are returned.
        /// </summary>
        internal static IEnumerable<SecurityMode> GetRetryQuery(this SecurityMode securityMode)
        {
            var retryQuery = new List<SecurityMode>() { SecurityMode.Off, SecurityMode.Native, SecurityMode.Microsoft };
            retryQuery.Remove(securityMode);
            retryQuery.Insert(0, securityMode);
            return retryQuery;
        }
    }
}
