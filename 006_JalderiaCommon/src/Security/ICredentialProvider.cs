/*
 * Supplies AuthorityCredentials, either by default or for a named host.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common.Security
{
    public interface ICredentialProvider
    {
        AuthorityCredentials GetCredentials();

        AuthorityCredentials GetCredentials(string host);
    }
}
