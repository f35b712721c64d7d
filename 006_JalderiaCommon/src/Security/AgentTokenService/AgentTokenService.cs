/*
 * Client side of the token service for an agent: token and authority requests are forwarded over
 * .NET Remoting to the first configured authority server. The constructor reads the address and
 * port list from the security configuration section, and the remote proxy is created lazily on
 * first use of AuthorityServer. Before a returned token is cached, its ValidFrom and ValidTo are
 * shifted by the clock offset measured against the server, so validity checks use this machine's
 * clock. Lookup by id tries the cache first, and logout is not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;

using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;

using Jalderia.Common.Security.SSPI;
using Jalderia.Common.Security;


namespace Jalderia.Common.Security.AgentTokenService
{
    /// <summary> Represents a Root agent node token service client </summary>
    public class AgentTokenService : BaseService
    {
        public AgentTokenService(TraceSource traceSource)
            : base(traceSource)
        {
            // Keyed by address, so two configured servers with the same address make ToDictionary
            // throw ArgumentException and construction fails. A port of 0 means the default port
            // for the security mode is chosen later.
            authorityServices = JalderiaSecurityConfigSection.Instance.AuthorityServers.Cast<AuthorizationServerConfigElement>()
                .ToDictionary(server => server.Address, server => server.Port);

            TokenTraceSource.TraceMessage(TraceEventType.Information,
                "AgentTokenService object is constructed");
        }

        #region TokenService Custom Initialization

        public override void OnStart()
        {
            TokenTraceSource.TraceMessage(TraceEventType.Information,
                "AgentTokenService called this.OnStart");

            base.OnStart();
        }

        public override void Initialize()
        {
            base.Initialize();
        }

        #endregion

        #region Managed TraceSource

        /// <summary>
        /// Builds a new trace source that writes to the given listener. A null or empty name falls
        /// back to ServerSinkListener.
        /// </summary>
        public static TraceSource GetTraceSourceForListener(TraceListener listener, string traceSourceName)
        {
            TraceSource traceSourceTokenService 
                = new TraceSource(string.IsNullOrEmpty(traceSourceName) ? "ServerSinkListener": traceSourceName);
            traceSourceTokenService.Listeners.Add(listener);
            return traceSourceTokenService;
        }

        #endregion


        #region private fields

        private readonly object latch = new object();

        /// <summary>
        /// List of known external authority server addresses
        /// </summary>
        private Dictionary<string, int> authorityServices;

        // Authority is configured as a Security Server
        private ITokens authorityServer;

        /// <summary>
        /// Double-checked lazy creation: the first reader connects to the server under the lock,
        /// and later readers get the stored proxy without locking.
        /// </summary>
        private ITokens AuthorityServer
        {
            get
            {
                if (authorityServer == null)
                {
                    lock (latch)
                    {
                        if (authorityServer == null)                        
                        {
                            InitializeTokenService();
                        }
                    }
                }

                return authorityServer;
            }
            set { authorityServer = value; }
        }

        // Private methods


        /// <summary>
        /// According to configuration (app.config), find address and port of (remote) AuthorityServer and instantiate proxy object for it
        /// </summary>
        private void InitializeTokenService()
        {
            // An empty dictionary yields a default pair with a null key, which the next check
            // turns into a TokenServiceNoConfiguredServers error.
            var firstAuthority = authorityServices.FirstOrDefault();
            if (string.IsNullOrWhiteSpace(firstAuthority.Key))
            {
                throw new JalderiaException(JalderiaErrorId.TokenServiceNoConfiguredServers);
            }

            int port = firstAuthority.Value != 0 ? firstAuthority.Value : SelectPortBySecurityMode();
            String connectionAddress = string.Format("tcp://{0}:{1}/tokenServices", firstAuthority.Key, port);

            // Activator.GetObject only builds a remoting proxy without contacting the server. The
            // field is set through the property before the probe below.
            AuthorityServer = (ITokens)Activator.GetObject(
                typeof(ITokens), connectionAddress);

            this.TokenTraceSource.TraceMessage(TraceEventType.Information,
                 "AgentTokenService initialize Token Service at {0}", connectionAddress);

            // Reading UtcNow makes a real remote call, so an unreachable server fails here during
            // initialization rather than on the first token request.
            var checkResult = AuthorityServer.UtcNow;
        }

        private static int SelectPortBySecurityMode()
        {
            // Native maps to 60542, Microsoft to 60552 and Off to 60543. Any other mode throws
            // NotSupportedException.
            switch (JalderiaInfrastructure.RoleBasedSecurity)
            {
                case SecurityMode.Native:
                    return 60542;
                case SecurityMode.Microsoft:
                    return 60552;
                case SecurityMode.Off:
                    return 60543;
                default:
                    throw new NotSupportedException(string.Format("SecurityMode: {0}", JalderiaInfrastructure.RoleBasedSecurity));
            }
        }

        /// <summary>
        /// Adapts incoming or cached token validity period according measured with authotity server server mistiming
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        private Token AdjustTokenToLocalTime(Token token)
        {
            // Each adjustment measures the offset afresh, which costs six remote UtcNow calls.
            var timeInterval = MeasureMistimingWithAuthorityServer();
            if (timeInterval != TimeSpan.Zero) //mistiming exists
            {
                this.TokenTraceSource.TraceMessage(TraceEventType.Information,
                    "Mistiming with authority server = '{0}', adjust validity period of token '{1}'",
                    timeInterval, token.GetLogId());
                token.ValidFrom += timeInterval; //token has negative timestamps relatively to local time => add the mistiming
                token.ValidTo += timeInterval;
            }
            return token;
        }




        /// <summary>
        /// Measures mistiming with authotity server via NTP algorithm
        /// </summary>
        /// <returns></returns>
        private TimeSpan MeasureMistimingWithAuthorityServer()
        {
            var serverTimes = new List<DateTime>();
            var localReceiveTimes = new List<DateTime>();
            var roundTimeIntervals = new List<TimeSpan>();
            var invocationIntervals = new List<TimeSpan>();

            // Takes six samples. Each records the server's UTC time, the local round-trip
            // duration, the local UTC time after the reply minus that round trip, and the short
            // gap spent reading the local clock.
            while (serverTimes.Count < 6)
            {
                var requestInvocationStart = DateTime.Now;
                var serverTime = this.AuthorityServer.UtcNow;
                var requestInvocationEnd = DateTime.Now;
                var localTime = this.UtcNow;
                var localTime2 = DateTime.Now;
                serverTimes.Add(serverTime);
                roundTimeIntervals.Add(requestInvocationEnd.Subtract(requestInvocationStart));
                localReceiveTimes.Add(localTime.Subtract(requestInvocationEnd.Subtract(requestInvocationStart)));
                invocationIntervals.Add(localTime2.Subtract(requestInvocationEnd));
            }

            //the first invocation is used to initialize tcp connection => omit it
            serverTimes.RemoveAt(0);
            roundTimeIntervals.RemoveAt(0);
            localReceiveTimes.RemoveAt(0);
            invocationIntervals.RemoveAt(0);


            var mistimingWithServerList = new List<TimeSpan>();

            // For each of the remaining five samples, the local time at the middle of the request
            // is estimated and the server time is subtracted. Example: a 40 ms round trip and a
            // zero clock-reading gap give T2_1 equal to the local UTC after the reply minus 20 ms.
            // If the server clock is 5 s behind, the sample is +5 s.
            for (int ind = 0; ind < localReceiveTimes.Count; ind++)
            {
                // the ntp algorithm
                var T2 = localReceiveTimes[ind];
                // Holds the clock-reading gap for this sample. The shift applied to T2 is half of
                // the round trip minus this gap.
                var roundTimeInterval = invocationIntervals[ind];
                var T2_1 = T2.Subtract(TimeSpan.FromTicks((roundTimeInterval.Ticks - roundTimeIntervals[ind].Ticks) / 2));
                var diff1 = T2_1.Subtract(serverTimes[ind]);
                mistimingWithServerList.Add(diff1);
            }

            // The offset is the sample ticks averaged as a double and truncated to long. A
            // positive value means the server clock is behind, so token times are moved forward.
            TimeSpan timeInterval = TimeSpan.FromTicks((long)mistimingWithServerList.Average(ts => ts.Ticks));
            return timeInterval;
        }



        #endregion

        #region IAuthority


        /// <summary>
        /// Get list of authority (external or local)
        /// </summary>
        public override IEnumerable<IAuthority> Authority
        {
            get { return this.AuthorityServer.Authority; }
        }

        /// <summary>
        /// Local clock, used as the local side of each mistiming sample.
        /// </summary>
        public override DateTime UtcNow
        {
            get
            {
                return DateTime.UtcNow;
            }
        }

        #endregion


        #region IToken methods


        /// <summary> Gets outstanding token by its identifier </summary>
        /// <param name="id">Token identifier</param>
        /// <returns>Token object with specified identifier or NULL if such token is not found</returns>           
        public override Token GetToken(Guid id)
        {
            Token result;
            // A cache hit returns the cached token without contacting the server.
            var result1 = cache.GetToken(id, out result);
            if (!result1)
            {
                result = AuthorityServer.GetToken(id);
                if (result != null)
                {
                    // Shifts the token's validity times in place. The return value is not used
                    // here.
                    AdjustTokenToLocalTime(result);
                    //if token is not valid we should not cache it since cache time == token valid time
                    if (result.IsValid)
                    {
                        TokenTraceSource.TraceMessage(TraceEventType.Information,
                            "Goind to add or update new token to cache '{0}'", result.GetLogId());
                        cache.AddOrUpdate(result);
                    }
                    else
                    {
                        TokenTraceSource.TraceMessage(TraceEventType.Information,
                            "Get expired token '{0}' from server, caching does not make sence");
                    }
                }
            }
            return result;
        }

        #endregion


        #region IWAuthentication Members

        public override IAuthority GetAuthority(AuthorityType type)
        {
            // Forwarded unchanged to the remote server.
            return AuthorityServer.GetAuthority(type);
        }

        #endregion

        #region IWToken Members

        /// <summary>
        /// Get Token for specified authority and user name/password pair
        /// </summary>       
        public override Token GetToken(string authorityName, string account, string password)
        {
            return AdjustAndCache(AuthorityServer.GetToken(authorityName, account, password));
        }

        public override Token GetToken(string authorityName, string account, string password, bool silentMode)
        {
            return AdjustAndCache(AuthorityServer.GetToken(authorityName, account, password, silentMode));
        }

        public override Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType authType)
        {
            // Delegates with a null client machine name.
            return GetToken(authorityName, account, password, silentMode, authType, null);
        }

        public override Token GetToken(string authorityName, string account, string password, bool silentMode, AuthorityType authType, string clientMachineName)
        {
            return AdjustAndCache(AuthorityServer.GetToken(authorityName, account, password, silentMode, authType));
        }

        public override Token GetSspiToken(JalderiaSspiSessionInfo session, byte[] clientSspiToken, out byte[] serverSspiToken, out SecurityStatus resultStatus)
        {
            Token result = AuthorityServer.GetSspiToken(session, clientSspiToken, out serverSspiToken, out resultStatus);
            return AdjustAndCache(result);
        }

        /// <summary>
        /// A null token from the server is returned as null and nothing is cached. Otherwise the
        /// adjusted token is cached whether or not it is valid, unlike GetToken(Guid), which caches
        /// only valid tokens.
        /// </summary>
        private Token AdjustAndCache(Token sourceToken)
        {
            Token token = null;
            if (sourceToken != null)
            {
                token = AdjustTokenToLocalTime(sourceToken); //server can return another toekn than requested
                TokenTraceSource.TraceMessage(TraceEventType.Information,
                    "Goind to add or update new token to cache '{0}'", token.GetLogId());
                cache.AddOrUpdate(token);
            }
            return token;
        }        

        /// <summary>
        /// Logout opration is not supportesd in this type of TokenService
        /// </summary>
        public override void LogOut()
        {
            throw new System.NotSupportedException("LogOut operation is not supported on AgentTokenService");
        }

        #endregion

    }
}
