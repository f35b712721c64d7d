/*
 * Network credential that also records which authority types may authenticate it, with separate
 * default sets for clients and services.
 */
using System.Net;

namespace Jalderia.Common.Security
{
    public class AuthorityCredentials: NetworkCredential
    {
        public const AuthorityType DefaultClientAuthority = AuthorityType.Workgroup | AuthorityType.Ads; // authentication by local OS accounts or active directory
        public const AuthorityType DefaultServiceAuthority = AuthorityType.Jalderia; // only local security managed by Jalderia - embedded JALDERIA Authority

        public AuthorityType CredentialsAuthority = AuthorityType.Workgroup | AuthorityType.Ads;

        public AuthorityCredentials(string name, string password, string domain, AuthorityType authorityType)
            : base(name, password, domain)
        {
            CredentialsAuthority = authorityType;
        }
        /// <summary>
        /// Example: UserName user1 and Domain corp give user1@corp. An empty domain leaves a
        /// trailing @.
        /// </summary>
        public string UserPrincipalName { get { return string.Format("{0}@{1}", UserName, Domain); } }

        /// <summary>
        /// Shows only whether a password is set, never the password itself.
        /// </summary>
        public override string ToString()
        {
            return string.Format("AuthorityCredentials{{CredentialsAuthorityType = {0}; domain = {1}; userName = {2}; HasPassword = {3}}}",
                CredentialsAuthority, Domain, UserName, !string.IsNullOrWhiteSpace(Password));
        }
    }
}
