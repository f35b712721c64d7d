using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    public sealed partial class MigrationShareAccess
    {
        /// <summary>
        /// Two host names stand for one machine when they are the same name or when they resolve
        /// to a common address.
        /// </summary>
        private bool IsSameMachine(string host, string otherHost)
        {
            if (string.Equals(host, otherHost, StringComparison.OrdinalIgnoreCase))
                return true;

            IReadOnlyCollection<IPAddress> addresses = AddressesOf(host);
            return AddressesOf(otherHost).Any(addresses.Contains);
        }
    }
}
