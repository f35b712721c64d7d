using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Jalderia.Common.Security.SSPI;


namespace Jalderia.Common.Security.AgentTokenService
{
    /// <summary>
    /// Provides basic functionality of Token service
    /// Should be inherited by Particular Local or Remote Auth Services which have to perform its own methods  
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
    public abstract class BaseService : ITokens
    {
        /// <summary>
        /// Never null after construction: when the caller passes none, a stub source named
        /// "StubTokenServiceTraceSource" is used.
        /// </summary>
        private TraceSource tokenTraceSource;
        /// <summary>
        /// Token cache
        /// </summary>
        protected TokenCacheAuthorization cache;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseService"/> class.
        /// </summary>
        /// <param name="traceSourceReference">The trace source reference</param>
        public BaseService(TraceSource traceSourceReference)
        {
            // При инициализации новой таблицы токенов тарйсоур должен быть обязательно забит
            tokenTraceSource = traceSourceReference ?? new TraceSource("StubTokenServiceTraceSource");

            // The cache gets the resolved source, so it also logs to the stub when the caller
            // passed null.
            cache = new TokenCacheAuthorization(tokenTraceSource);
        }

        /// <summary>
        ///Called when [start]
        /// </summary>
        public virtual void OnStart() {}

        /// <summary>
        /// Called when [stop]
        /// </summary>
        public virtual void OnStop() {}

        /// <summary>
        /// Initializes this instance
        /// </summary>
        public virtual void Initialize()
        {
            
        }
        /// <summary>
        /// Removes specified token from server
        /// </summary>
         
        public abstract void LogOut();

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="id">The id</param>
        /// <returns>Token</returns>
        public abstract Token GetToken(Guid id);

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="authorityName">Name of the authority</param>
        /// <param name="account">The account</param>
        /// <param name="password">The password</param>
        /// <returns>Token</returns>
  
        public abstract Token GetToken(string authorityName, string account, string password);

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="authorityName">Name of the authority</param>
        /// <param name="account">The account</param>
        /// <param name="password">The password</param>
        /// <param name="silentMode">Indicates whether that runs without user interaction if possible</param>
        /// <returns>Token</returns>
        public abstract Token GetToken(string authorityName, string account, string password, bool silentMode);

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="authorityName">Name of the authority</param>
        /// <param name="account">The account</param>
        /// <param name="password">The password</param>
        /// <param name="silentMode">Indicates whether that runs without user interaction if possible</param>
        /// <param name="type">Type of authority</param>
        /// <returns>Token</returns>
        public abstract Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType type);

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <param name="authorityName">Name of the authority</param>
        /// <param name="account">The account</param>
        /// <param name="password">The password</param>
        /// <param name="silentMode">Indicates whether that runs without user interaction if possible</param>
        /// <param name="type">Type of authority</param>
        /// <param name="clientMachineName">Name of client machine</param>
        /// <returns>Token</returns>
        public abstract Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType type, string clientMachineName);

        /// <summary>
        /// Gets the sspi token
        /// </summary>
        /// <param name="session">session</param>
        /// <param name="clientSspiToken">client token which should be checked</param>
        /// <param name="serverSspiToken">server token</param>
        /// <param name="resultStatus">result status</param>
        /// <returns>token</returns>
        public abstract Token GetSspiToken(JalderiaSspiSessionInfo session, byte[] clientSspiToken, out byte[] serverSspiToken, out SecurityStatus resultStatus);

        /// <summary>
        /// Gets the utc now datetime
        /// </summary>
        public abstract DateTime UtcNow { [AllowedRole(Permission.Anonymous)] get; }

        /// <summary>
        /// Gets the authority
        /// </summary>
        public abstract IEnumerable<IAuthority> Authority { [AllowedRole(Permission.Anonymous)] get; }

        /// <summary>
        /// Gets the authority
        /// </summary>
        /// <param name="type">authority type</param>
        /// <returns>Authority</returns>
        [AllowedRole(Permission.Anonymous)]
        public abstract IAuthority GetAuthority(AuthorityType type);

        /// <summary>
        /// Gets the Token trace
        /// </summary>
        public TraceSource TokenTraceSource
        {
            // Carries the same Anonymous role mark as UtcNow, Authority and GetAuthority. The
            // token-issuing members carry no such mark.
            [AllowedRole(Permission.Anonymous)]
            get { return tokenTraceSource; }
        }
    }
}
