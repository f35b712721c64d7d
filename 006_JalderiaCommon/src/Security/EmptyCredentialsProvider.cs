/*
 * Credential provider for clients that have no authentication: both GetCredentials overloads throw
 * NotSupportedException. It can fill an ICredentialProvider slot where any request for credentials
 * has to fail immediately.
 */
using System;

using Jalderia.Base.Errors;

namespace Jalderia.Common.Security
{
    public class EmptyCredentialsProvider : ICredentialProvider
    {
        #region ICredentialProvider Members

        public AuthorityCredentials GetCredentials()
        {
            throw new NotSupportedException("Empty client does not support credentials/authentication");
        }

        public AuthorityCredentials GetCredentials(string host)
        {
            throw new NotSupportedException("Empty client does not support credentials/authentication");
        }

        #endregion

        #region Object override

        public override String ToString()
        {
            return "[EmptyCredentialsProvider for clients without credentials]";
        }

        #endregion
    }
}
