/*
 * Exposes a security token as a .NET identity: each IIdentity member reads directly from the token
 * supplied at construction, which must not be null.
 */
using System;
using System.Security.Principal;

namespace Jalderia.Common.Security
{
    public class JalderiaIdentity : IIdentity
    {
        internal readonly Token Token;

        public JalderiaIdentity(Token token)
        {
            if (token == null)
            {
                throw new ArgumentNullException("token",
                    @"Jalderia secure token was not specified");
            }
            Token = token;
        }

        public string ClientMachineName
        {
            get
            {
                return Token.ClientMachineName;
            }
        }
        public string AuthenticationType
        {
            // Reports the name of the token's AuthorityType member; a numeric value with no named
            // member gives null from Enum.GetName.
            get { return Enum.GetName(typeof(AuthorityType), Token.AuthorityType); }
        }

        public bool IsAuthenticated
        {
            get { return Token.IsValid; }
        }

        public Permission Permissions
        {
            get { return Token.Permission; }
        }

        public string Name
        {
            get { return Token.Name; }
        }
    }
}
