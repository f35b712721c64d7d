/*
 * Adapts a Jalderia credentials provider to ICredentialProvider through two lookups. The
 * parameterless one asks for the Ads credential type with an empty host and labels the result
 * AuthorityType.Ads. The host one asks for the System credential type for that host and labels it
 * AuthorityType.Workgroup. Either lookup returns null when the underlying provider reports
 * failure.
 */
namespace Jalderia.Common.Security
{
    /// <summary>
    /// Credential provider based on shared Jalderia.Auth-configuration.
    /// </summary>
    public class ServiceMicrosoftBasedCredentialsProvider : ICredentialProvider
    {
        private readonly IJalderiaCredentialsProvider jalderiaCredentialsProvider;
        /// <summary>
        /// Credential provider based on shared Jalderia.Auth-configuration. 
        /// </summary>
        public ServiceMicrosoftBasedCredentialsProvider(IJalderiaCredentialsProvider jalderiaCredentialsProvider)
        {
            this.jalderiaCredentialsProvider = jalderiaCredentialsProvider;
        }

        public AuthorityCredentials GetCredentials()
        {
            return GetCredentials(JalderiaCredentialType.Ads, AuthorityType.Ads, string.Empty);
        }

        public AuthorityCredentials GetCredentials(string host)
        {
            return GetCredentials(JalderiaCredentialType.System, AuthorityType.Workgroup, host);
        }

        private AuthorityCredentials GetCredentials(JalderiaCredentialType jalderiaCredentialType, AuthorityType authorityType,
            string host)
        {

            var cred = new JalderiaCredential {credentialType = jalderiaCredentialType, host = host};
            // The provider fills the credential's user name, password and domain through the ref
            // argument, and returns false when it has none.
            if (!jalderiaCredentialsProvider.GetCredential(ref cred))
            {
                return null;
            }
            return new AuthorityCredentials(cred.userName, cred.password, cred.domain, authorityType);
        }

        public override string ToString()
        {
            return "[ServiceMicrosoftBasedCredentialsProvider]";
        }
    }
   
}
