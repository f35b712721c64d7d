using System;
using System.Collections.Generic;
using System.Diagnostics;
using Jalderia.Common.Security.SSPI;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Token services component: issues and checks the tokens that secure calls carry
    /// (remote object tcp://authority:port/tokenServices).
    /// </summary>
    [RemotingShareInterface]
    public interface ITokens
    {
        [AllowedRole(Permission.Anonymous)]
        void LogOut();

        [AllowedRole(Permission.Anonymous)]
        Token GetToken(Guid id);

        [AllowedRole(Permission.Anonymous)]
        Token GetToken(string authorityName, string account, string password);

        [AllowedRole(Permission.Anonymous)]
        Token GetToken(string authorityName, string account, string password, bool silentMode);

        [AllowedRole(Permission.Anonymous)]
        Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType type);

        [AllowedRole(Permission.Anonymous)]
        Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType type, string clientMachineName);

        [AllowedRole(Permission.Anonymous)]
        Token GetSspiToken(JalderiaSspiSessionInfo session, byte[] clientSspiToken, out byte[] serverSspiToken, out SecurityStatus resultStatus);

        DateTime UtcNow { [AllowedRole(Permission.Anonymous)] get; }

        IEnumerable<IAuthority> Authority { [AllowedRole(Permission.Anonymous)] get; }

        [AllowedRole(Permission.Anonymous)]
        IAuthority GetAuthority(AuthorityType type);

        TraceSource TokenTraceSource { [AllowedRole(Permission.Anonymous)] get; }
    }
}
