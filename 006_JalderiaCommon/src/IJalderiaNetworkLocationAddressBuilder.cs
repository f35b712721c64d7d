/*
 * Adds to the location address builder a way to set a JalderiaCredential.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaNetworkLocationAddressBuilder : IJalderiaLocationAddressBuilder
    {
        void SetCredential(JalderiaCredential cred);
    }
}   
