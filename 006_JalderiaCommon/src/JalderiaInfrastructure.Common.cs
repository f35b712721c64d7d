/*
 * Connects a client to a remote component manager over .NET Remoting TCP and caches the server
 * components it hands out. Connect normalizes a ConnectionInfo and then tries each security mode
 * from SecurityModeHelper.GetRetryQuery in turn. For each mode it registers one named TCP channel
 * with sink providers picked for that mode, gets a component manager proxy by URL, and may check
 * the account against the server's token authorities. Instance fields hold the channel, the active
 * parameters and the lazily fetched component proxies, and Disconnect clears them all. Static
 * members read and cache app.config settings and platform checks, and format one-line trace
 * records.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Channels.Tcp;
using System.Security.Principal;
using System.Threading;
using System.Configuration;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using Microsoft.Win32;

using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security;
using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common
{
	/// <summary>
	/// Holds at most one live connection per instance; Connect must succeed before any component
	/// property is read, because they all go through componentManager.
	/// </summary>
	public class JalderiaInfrastructure
	{
		/// <summary>
		/// Fallback ports that ReadPort returns when the config key is missing, cannot be parsed or
		/// parses to zero.
		/// </summary>
		public const int DefaultPort = 60543;
		public const int DefaultPortSc = 60542;
		public const int DefaultPortAd = 60552;
	    public const int DefaultPortTr = 65000;

	    /// <summary>
	    /// Added to PortSc to give RestApiPort; with the default PortSc of 60542 the REST port is
	    /// 60546.
	    /// </summary>
	    public const int RestPortOffset = 4;

		/// <summary>
		/// RegisterChannel looks a channel up by this name and creates one only if none is
		/// registered, so all channels this class creates share it.
		/// </summary>
		private const string ChannelName = "TcpBinary";
		public const int RemotingChannelTimeout = 600000; // 10 minuts - max time to finish messages between channels

		#region Private variables

		/// <summary>
		/// Set by ConnectInternal; the other component fields below are filled from it on first use
		/// and are all nulled by Disconnect.
		/// </summary>
		private IJalderiaComponentManager componentManager;
        private IJalderiaDirectoryManager directoryManager;
        private IJalderiaEventManager eventManager;
		private IJalderiaComponent taskManager;
		private IJalderiaStorageAttendant storageAttendant;
		private IJalderiaCredentialsManager credentialsManager;

	    /// <summary>
	    /// Never null after construction, because the constructor substitutes a stub source.
	    /// </summary>
	    private TraceSource TraceSource;
        
        #endregion

		/// <summary>
		/// Non-null only when this instance created and registered the channel; Disconnect
		/// unregisters it only in that case.
		/// </summary>
		private TcpChannel tcpChannel;

		/// <summary>
		/// Assigned only after the component manager proxy is obtained, and nulled by Disconnect;
		/// Disconnect also needs it to build the host URL passed to RemotingClient.Reset.
		/// </summary>
		public ConnectionInfo ConnectionParams { get; private set; }

		/// <summary>
		/// Set at the start of every attempt and not cleared by Disconnect, so after a failed
		/// Connect it still holds the host last tried.
		/// </summary>
		public string ServerName { get; internal set; }
		
		#region Constructor

		public JalderiaInfrastructure(TraceSource traceSource)
		{
			TraceSource = traceSource ?? new TraceSource("JalderiaInfrastructureStubTraceSource");
		}

		#endregion

		#region Connection

		/// <summary>
		/// Instantiate the infrastructure
		/// </summary>
		/// <param name="parameters">
		/// ConnectionParams object with the connection info (IP, port, credentials)
		/// if it is <c>null</c>, default connection parameters are used
		/// </param>
		public void Connect(ConnectionInfo parameters)
		{
			// ValidateParameters may swap a null argument for a default object through ref; only
			// the local copy changes, not the caller's variable.
			TraceSource.TraceMessage(TraceEventType.Information, "Connect.Incame parameters: {0}", parameters == null ? "null" : parameters.ToString());
			ValidateParameters(ref parameters);

			// SecurityMode.Value cannot throw here, because ValidateParameters always leaves a
			// mode set.
			IEnumerable<SecurityMode> securityModeRetryQuery = SecurityModeHelper.GetRetryQuery(parameters.SecurityMode.Value);
			List<Exception> firstChanceExceptions = new List<Exception>();

			foreach (var securityMode in securityModeRetryQuery)
			{
				// This writes into the caller's object, so after the loop it holds the last mode
				// tried.
				parameters.SecurityMode = securityMode;

				// An explicitly set port is kept for every mode; otherwise the port is recomputed
				// for each mode as it is tried.
				if (!parameters.portWasSet)
					parameters.SetPortBySecurity();

				try
				{
					// Must come before ValidateAccount, which fetches the token service through
					// the componentManager set here.
					ConnectInternal(parameters);
					ValidateAccount(parameters);

					TraceSource.TraceMessage(TraceEventType.Information, "Connect.ConnectInternal finished ok in first try");
					return;
				}
				catch (Exception e)
				{
					JalderiaException jalderiaEx = e as JalderiaException;
					// Credential failures end the retry loop at once. These are JalderiaException
					// with LogonUserFailed or AccountPermissionCheckFailed, or, in Microsoft mode,
					// InvalidCredentialException or AuthenticationException. Any other failure is
					// recorded and the next mode is tried.
					if ((jalderiaEx != null && ((jalderiaEx.ErrorId == JalderiaErrorId.LogonUserFailed) || (jalderiaEx.ErrorId == JalderiaErrorId.AccountPermissionCheckFailed))) ||
						(securityMode == SecurityMode.Microsoft && 
						((e is InvalidCredentialException) ||
						(e is AuthenticationException))))
					{
						TraceSource.TraceException(TraceEventType.Error, e, "Failed at Account Validation on first connect try");
						// Releases the channel and cached proxies before the original exception is
						// rethrown.
						Disconnect();
						throw;
					}
					else 
					{
						TraceSource.TraceException(TraceEventType.Error, e, "Cannot connect to the server. Parameters = {0}", parameters);
						// Needed before the next attempt: RegisterChannel reuses any channel
						// already registered under ChannelName, so a channel left in place would
						// keep the previous mode's sinks.
						Disconnect();
						firstChanceExceptions.Add(e);
					}
				}
			}

			// Every failed attempt is reported together; the plain JalderiaException is thrown
			// only when the retry query yielded no modes.
			if (firstChanceExceptions.Any())
				throw new AggregateException(firstChanceExceptions);
			else
				throw new JalderiaException("Cannot connect to the server after retry.");
		}

		private void ConnectInternal(ConnectionInfo parameters)
        {
            TraceSource.TraceMessage(TraceEventType.Information, "ConnectInternal.Incame parameters: {0}", parameters == null ? "null" : parameters.ToString());

            ServerName = parameters.Host;
			
			// The channel is registered before the proxy is created, so calls on the proxy go
			// through this channel's client sinks.
			RegisterChannel(parameters.SecurityMode.Value, parameters.ChannelType, parameters.Account, TraceSource);

            componentManager = GetComponentManager(parameters, TraceSource);

            // Assigned last, so a failure in GetComponentManager leaves ConnectionParams unset.
            ConnectionParams = parameters;

            TraceSource.TraceMessage(TraceEventType.Information, "ConnectInternal got component manager");
        }

		private void ValidateParameters(ref ConnectionInfo parameters)
		{
			if (parameters == null)
			{
				parameters = new ConnectionInfo(ConnectionInfo.DefaultHost);
				TraceSource.TraceMessage(TraceEventType.Information, "ValidateParameters: \"parameters\" is null. Using default connection settings");
			}

			if (parameters.Account != null)
			{
				if (!String.IsNullOrWhiteSpace(parameters.Account.UserName))
				{
					string[] userNameParts = parameters.Account.UserName.Split('\\');
					if (userNameParts.Length == 2)
					{
						// The domain may come either from Domain or from the user name, not from
						// both.
						if (!String.IsNullOrWhiteSpace(parameters.Account.Domain))
							throw new JalderiaException(JalderiaErrorId.AmbiguousAccountDomain, parameters.Account.Domain, parameters.Account.UserName);

						parameters.Account.Domain = userNameParts[0];
						parameters.Account.UserName = userNameParts[1];
					}
				}

				// Blank domain and password are stored as empty strings, so later code never sees
				// null there.
				if (String.IsNullOrWhiteSpace(parameters.Account.Domain))
					parameters.Account.Domain = String.Empty;

				if (String.IsNullOrWhiteSpace(parameters.Account.Password))
					parameters.Account.Password = String.Empty;
			}
			else if (parameters.SecurityMode == null)
			{
				// With no account and no mode there is nothing to authenticate with, so None is
				// chosen. With an account, a missing mode falls through to DefalutSecurity below.
				parameters.SecurityMode = SecurityMode.None;
			}

			if (parameters.SecurityMode == null)
			{
				TraceSource.TraceMessage(TraceEventType.Warning, "ValidateParameters: parameters.SecurityValue was not set. Using default (Native) security");
				parameters.SecurityMode = ConnectionInfo.DefalutSecurity;
			}

			if (parameters.SecurityMode == SecurityMode.Native && parameters.ChannelType == ChannelType.TCPInternal)
				throw new ArgumentException("JalderiaNative security does not support TCP channel with rejectRemoteRequests = true", "parameters.ChannelType");

			// Port 0 means no port was given.
			if (parameters.Port == 0)
				parameters.SetPortBySecurity();
		}

		/// <summary>
		/// Does nothing when validation is off, when no mode is set, when the mode has security
		/// disabled, or when the mode is Microsoft-based on Windows PE. Otherwise it needs an
		/// account and a connected componentManager.
		/// </summary>
		private void ValidateAccount(ConnectionInfo parameters)
		{
			if (parameters == null)
				throw new ArgumentNullException("parameters");

			if (!parameters.ValidateCredentialsOnConnect ||
				parameters.SecurityMode == null ||
				!SecurityModeHelper.IsSecurityEnabled(parameters.SecurityMode.Value) ||
				(SecurityModeHelper.IsMicrosoftBased(parameters.SecurityMode.Value) && IsWindowsPE()))
				return;

			if (parameters.Account == null)
				throw new ArgumentNullException("parameters.Account");

			if (componentManager == null)
				throw new JalderiaException(JalderiaErrorId.ComponentManagerNotConnected);

			ITokens tokenService;
			try
			{
				tokenService = (ITokens)componentManager.GetComponent(JalderiaComponentFlag.TokenServices);
			}
			catch (Exception e)
			{
				TraceSource.TraceException(TraceEventType.Error, e, "ValidateAccount failed to get tokenService");
				throw;
			}

			string domain = parameters.Account.Domain;
			Permission permission = Permission.Anonymous;

			// Authorities are asked in order, and the first one that answers without throwing ends
			// the loop. A JalderiaException with any other error id moves on to the next
			// authority, while other exception types propagate unchanged.
			foreach (IAuthority authority in tokenService.Authority)
			{
				TraceSource.TraceMessage(TraceEventType.Information, "ValidateAccount asking current authority type: {0}", authority.AuthorityType);
				try
				{
					bool permissionFlag;
					// permissionFlag is ignored; only the returned Permission is merged into the
					// result.
					Permission authorityPermission = authority.GetPermission(domain, parameters.Account.UserName, parameters.Account.Password, out permissionFlag);
					permission |= authorityPermission;
					break;
				}
				catch (JalderiaException e)
				{
					if (e.ErrorId == JalderiaErrorId.LogonUserFailed || e.ErrorId == JalderiaErrorId.AccountPermissionCheckFailed)
					{
						TraceSource.TraceException(TraceEventType.Error, e, "ValidateAccount got exception in foreach for account '{0}\\{1}'", parameters.Account.Domain, parameters.Account.UserName);
						throw;
					}
				}
			}

			// A combined permission of zero or below counts as no access and fails the connection.
			if ((int)permission <= 0)
			{
				TraceSource.TraceMessage(TraceEventType.Information, "ValidateAccount invalidated permission '{0}' for account: {1}\\{2}", permission, parameters.Account.Domain, parameters.Account.UserName);
				throw new JalderiaException(JalderiaErrorId.AccountPermissionCheckFailed);
			}

			TraceSource.TraceMessage(TraceEventType.Information, "ValidateAccount validated permission '{0}' for account '{1}\\{2}'", permission, parameters.Account.Domain, parameters.Account.UserName);
			TraceSource.TraceMessage(TraceEventType.Information, "Leave to ValidateAccount");
		}

		public void Disconnect()
		{
			if (tcpChannel != null)
			{
				// Clean remoting identity list.
				// Dotnet does not perform this cleanup under some conditions (application config file missing, debug attached, etc.)
				try
				{
					// The identity table is reached by reflection on an internal remoting type. A
					// missing type or property or any other error is only traced, and the channel
					// teardown still runs.
					Type identity = typeof(RemotingServices).Assembly.GetType("System.Runtime.Remoting.IdentityHolder", false);
					if (identity != null)
					{
						object identityTable = identity.InvokeMember("URITable", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.GetProperty, null, null, null);
						Hashtable uriList = identityTable as Hashtable;
						if (uriList != null)
						{
							uriList.Clear();
						}
					}
				}
				catch (Exception e)
				{
					TraceSource.TraceMessage(TraceEventType.Warning, "Unable to clear remoting identity reference: {0}", e);
				}

				// After the channel stops listening and is unregistered, the field is nulled so
				// the next RegisterChannel finds no channel by name and builds a new one.
				tcpChannel.StopListening(null);
				ChannelServices.UnregisterChannel(tcpChannel);
				tcpChannel = null;
			}

			if (ConnectionParams != null)
				RemotingClient.Reset(GetHost(ConnectionParams));

			credentialsManager = null;
			directoryManager = null;
			eventManager = null;
			storageAttendant = null;
			taskManager = null;
			componentManager = null;

			ConnectionParams = null;

			// Collects only up to this object's current generation, which reaches the
			// just-released proxies without a full collection.
			int generation = GC.GetGeneration(this);
			GC.Collect(generation);
		}

		/// <summary>
		/// RegisterChannel.
		/// </summary>
		/// <param name="securityMode"> security mode of the channel </param>
		/// <param name="channelType"> channel type </param>
		/// <param name="contextCredentials"> credentials for secure connection. Can be null if not using secure connection</param>
		/// <param name="trace"> trace source </param>
		private void RegisterChannel(SecurityMode securityMode, ChannelType channelType, NetworkCredential contextCredentials, TraceSource trace)
        {
			// When a channel with this name already exists, nothing is created and tcpChannel
			// stays as it was, so the earlier channel's security settings stay in effect.
			IChannel channel = ChannelServices.GetChannel(ChannelName);
			if (channel == null)
			{
				// Port 0 lets the system choose the listening port.
				IDictionary properties = GetBaseChannelProperties(0, channelType, trace);

				if (IsWindowsPE())
					FillPropertiesForWindowsPEIfNeeded(properties);

				switch (securityMode)
				{
					case SecurityMode.Native:
						// Native and Microsoft both need credentials; CreateCredentialsProvider
						// throws when contextCredentials is null.
						ICredentialProvider jalderiaNativeCredentialsProvider = CreateCredentialsProvider(contextCredentials);
						tcpChannel = CreateTcpChannel(properties, securityMode, jalderiaNativeCredentialsProvider);
						ChannelServices.RegisterChannel(tcpChannel, ensureSecurity: false);
						break;
					case SecurityMode.Microsoft:
						FillMicrosoftBasedProperties(properties);
						ICredentialProvider credentialsProvider = CreateCredentialsProvider(contextCredentials);
						tcpChannel = CreateTcpChannel(properties, securityMode, credentialsProvider);
						// ensureSecurity is true only for Microsoft mode, whose properties carry
						// secure=true from FillMicrosoftBasedProperties.
						ChannelServices.RegisterChannel(tcpChannel, ensureSecurity: true);
						break;
					case SecurityMode.None:
						tcpChannel = CreateTcpChannel(properties, securityMode, null);
						ChannelServices.RegisterChannel(tcpChannel, ensureSecurity: false);
						break;
					default:
						throw new NotSupportedException(String.Format("Security mode {0} is not supported", securityMode));
				}
			}
        }

		/// <summary>
		/// TCPInternal channels reject remote requests and publish an IP address. Other channels
		/// publish the name from GetMachineNameForChannel instead.
		/// </summary>
		public static IDictionary GetBaseChannelProperties(int port, ChannelType channelType, TraceSource trace)
		{
			Hashtable properties = new Hashtable();

			properties["name"] = ChannelName;
			properties["port"] = port;
			properties["timeout"] = RemotingChannelTimeout;

			if(channelType == ChannelType.TCPInternal)
			{
				properties["rejectRemoteRequests"] = true;

				properties["useIpAddress"] = true;	// WPE 3.1 does not work with machine names
			}
			else
			{
				properties["useIpAddress"] = false;

				// use machine name for desktop operating systems
				// to fix transport socket structure with cluster system (prevents mixing two sockets)
				properties["machineName"] = GetMachineNameForChannel(trace);
			}
			
			return properties;
		}

		private static void FillPropertiesForWindowsPEIfNeeded(IDictionary properties)
		{
			// WPE 3.1 remoting cache bypass hack under wicked load of clients
			properties["socketCacheTimeout"] = 0;
			properties["socketCachePolicy"] = SocketCachePolicy.AbsoluteTimeout;
		}

		/// <summary>
		/// Add Microsoft Security channel properties to properties
		/// </summary>
		public static void FillMicrosoftBasedProperties(IDictionary properties)
		{
			// Encrypts and signs traffic; Identification lets the server learn the client identity
			// but not impersonate it.
			properties["secure"] = true;
			properties["protectionLevel"] = ProtectionLevel.EncryptAndSign;
			properties["tokenImpersonationLevel"] = TokenImpersonationLevel.Identification;
		}

		private ICredentialProvider CreateCredentialsProvider(NetworkCredential contextCredentials)
		{
			if (contextCredentials == null)
				throw new ArgumentNullException("contextCredentials", "Cannot register channel in secure mode without credentials");

			ICredentialProvider credentialsProvider = new UserCredentialsProvider(contextCredentials.UserName, contextCredentials.Password, contextCredentials.Domain);
			return credentialsProvider;
		}


		private TcpChannel CreateTcpChannel(IDictionary properties, SecurityMode securityMode, ICredentialProvider credentialProvider)
		{
			// TCPInternal properties carry no machineName, so in that case the name is computed
			// here for the client sink provider.
			string machineName = (properties["machineName"] ?? GetMachineNameForChannel(TraceSource)).ToString();

			IClientChannelSinkProvider clientSinkProvider = JalderiaSinkProvider.GetClientProvider(machineName, securityMode, credentialProvider, TraceSource);
			IServerChannelSinkProvider serverSinkProvider = JalderiaSinkProvider.GetServerProvider(securityMode, TraceSource);

			TcpChannel createdTcpChannel = new TcpChannel(properties, clientSinkProvider, serverSinkProvider);
			return createdTcpChannel;
		}

		/// <summary>
		/// Return machine name that will be registered in channel
		/// </summary>
		/// <returns></returns>
		public static string GetMachineNameForChannel(TraceSource trace)
		{
			// Uses the DNS host name, except on Windows PE with exactly one IPv4 address, where
			// that address string is used. With zero or several IPv4 addresses the host name is
			// kept.
			bool ipAddressSetAsMachineName = false;
			string machineName = Dns.GetHostName();

			bool isWindowsPE = IsWindowsPE();

			if (isWindowsPE)	// TR-7704
			{
				if (trace != null)
					trace.TraceMessage(TraceEventType.Verbose, "local machine is WinPE");


				IPHostEntry hostEntry = Dns.GetHostEntry(machineName);
				List<IPAddress> localAddresses = new List<IPAddress>(hostEntry.AddressList);

				List<IPAddress> ipAddresses = localAddresses.FindAll(x => AddressFamily.InterNetwork == x.AddressFamily);
				if(trace != null)
					trace.TraceMessage(TraceEventType.Verbose, "ip addresses count = {0}", ipAddresses.Count);

				if (1 == ipAddresses.Count)
				{
					IPAddress ipAddress = ipAddresses[0];
					ipAddressSetAsMachineName = true;
					machineName = ipAddress.ToString();
				}
			}

			if (trace != null)
			{
				if (ipAddressSetAsMachineName)
					trace.TraceMessage(TraceEventType.Verbose, "set found ip address = {0} as machine name", machineName);
				else
					trace.TraceMessage(TraceEventType.Verbose, "set host name = '{0}' as machine name", machineName);
			}

			return machineName;
		}

		#endregion

		#region Security

		/// <summary>
		/// Read once from the "roleBasedSecurity" app setting and cached. A SecurityMode name is
		/// matched ignoring case. Otherwise "true" gives Native and "false" gives None. A missing
		/// or unparsable value gives Native.
		/// </summary>
		public static SecurityMode RoleBasedSecurity
		{
			get
			{
				if (roleBasedSecurity.HasValue)
					return roleBasedSecurity.Value;

				SecurityMode securityModeValue = SecurityMode.Native;
				
				string setting;
				if (ConfigurationHelpers.TryGetAppSettingsValue("roleBasedSecurity", out setting) && !String.IsNullOrWhiteSpace(setting))
				{
					if (!Enum.TryParse(setting, ignoreCase: true, result: out securityModeValue))
					{
						securityModeValue = SecurityMode.Native;
						bool boolSecurityValue;
						if (Boolean.TryParse(setting, out boolSecurityValue))
							securityModeValue = boolSecurityValue ? SecurityMode.Native : SecurityMode.None;
					}

				}
				
				roleBasedSecurity = securityModeValue;
				return roleBasedSecurity.Value;
			}
		}

		/// <summary>
		/// Clears the cache so the next RoleBasedSecurity read consults the configuration again.
		/// </summary>
		public static void ResetRoleBasedSecurity()
		{
			roleBasedSecurity = null;
		}

		/// <summary>
		/// Writes the exe configuration file, adding the key if it is absent; the cached
		/// RoleBasedSecurity value is left unchanged.
		/// </summary>
		public static void SetRoleBasedSecurityToConfig(SecurityMode securityValue)
		{
			System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			AppSettingsSection section = config.AppSettings;
			if (section == null)
				throw new JalderiaException("Cannot set AppSettings");

			KeyValueConfigurationElement property = section.Settings["roleBasedSecurity"];
			if (property == null)
				section.Settings.Add("roleBasedSecurity", securityValue.ToString());
			else
				property.Value = securityValue.ToString();

			config.Save();
		}

		/// <summary>
		/// Cached after the first read of "manualMode"; a missing or unparsable value gives false.
		/// SetManualModeToConfig does not clear this cache.
		/// </summary>
		public static bool IsManualMode
		{
			[AllowedRole(Permission.Anonymous)]
			get
			{
				if (isManualMode.HasValue)
					return isManualMode.Value;

				bool b = false;
				string setting;
				if (ConfigurationHelpers.TryGetAppSettingsValue("manualMode", out setting) && !String.IsNullOrWhiteSpace(setting))
					Boolean.TryParse(setting, out b);

				isManualMode = b;
				return isManualMode.Value;
			}
		}

		/// <summary>
		/// Manual mode config property setter. Used for unit tests setup.
		/// </summary>
		public static void SetManualModeToConfig(bool manualMode)
		{
			System.Configuration.Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
			AppSettingsSection section = config.AppSettings;
			if (section == null)
				throw new JalderiaException("Cannot set AppSettings");

			KeyValueConfigurationElement property = section.Settings["manualMode"];
			if (property == null)
				section.Settings.Add("manualMode", manualMode.ToString());
			else
				property.Value = manualMode.ToString();

			config.Save();
		}

		/// <summary>
		/// Cached after the first read. Only a "mode" setting of "standalone", in any case, selects
		/// TCPInternal; anything else gives TCP.
		/// </summary>
		public static ChannelType ChannelType
		{
			[AllowedRole(Permission.Anonymous)]
			get
			{
				if (channelType.HasValue)
					return channelType.Value;

				ChannelType channelValue = ChannelType.TCP;
				
				string mode;
				if (ConfigurationHelpers.TryGetAppSettingsValue("mode", out mode) && !String.IsNullOrEmpty(mode) &&
					mode.Equals("standalone", StringComparison.InvariantCultureIgnoreCase))
				{
					channelValue = ChannelType.TCPInternal;
				}
				channelType = channelValue;
				return channelType.Value;
			}
		}

		/// <summary>
		/// Detected by whether the Mono.Runtime type can be loaded, and cached after the first
		/// check.
		/// </summary>
		public static bool IsMonoRuntime
		{
			get
			{
				if (isMonoRuntime == null)
					isMonoRuntime = Type.GetType("Mono.Runtime") != null;

				return isMonoRuntime.Value;
			}
		}

        #endregion Security

        /// <summary>
        /// Static caches where null means the value has not been read yet.
        /// </summary>
        static private SecurityMode? roleBasedSecurity;
        static private bool? isManualMode;
        static private ChannelType? channelType;

        static private bool? isMonoRuntime = null;
        static private bool? isWindowsPE = null;

		/// <summary>
		/// Each port key is read from the exe config only on the first access to its property and
		/// kept for the process lifetime.
		/// </summary>
		private static Lazy<int> lazyPort = new Lazy<int>(() => ReadPort("port", DefaultPort));
		private static Lazy<int> lazyPortSc = new Lazy<int>(() => ReadPort("port_sc", DefaultPortSc));
		private static Lazy<int> lazyPortAd = new Lazy<int>(() => ReadPort("port_ad", DefaultPortAd));
        private static Lazy<int> lazyPortTr = new Lazy<int>(() => ReadPort("port_tr", DefaultPortTr));

		public static Int32 Port { get { return lazyPort.Value; } }

		public static Int32 PortSc { get { return lazyPortSc.Value; } }

        public static Int32 PortAd { get { return lazyPortAd.Value; } }

        public static Int32 PortTr { get { return lazyPortTr.Value; } }

	    /// <summary>
	    /// Distance of PortTr from its default, computed as unsigned. PortTr 65003 gives "3" and
	    /// the default gives an empty string. A PortTr below the default wraps, so 64999 gives
	    /// "4294967295".
	    /// </summary>
	    public static string InstanceID
	    {
            get
            {
                // for REST api compatibility
                uint delta = (unchecked((uint)PortTr - unchecked((uint)DefaultPortTr)));
                if (delta != 0)
                {
                    return delta.ToString();
                }
                return string.Empty;
            }
		}

        public static Int32 RestApiPort
        {
            get
            {
                // for REST api compatibility
                return (PortSc + RestPortOffset);
            }
        }

        /// <summary>
        /// Обращаться к С++ стороне только через COM через этот компонент.
        /// Используется только для получения закешированное значения локального менеджера компонент.
        /// </summary>
        public static IJalderiaComponentManager LocalComponentManager
        {
            get;
            set;
        }

        /// <summary>
        /// Fills a missing mode and port on the passed object itself. It registers credentials with
        /// RemotingClient only when an account is present, then builds a proxy for
        /// host/componentManager.
        /// </summary>
        public static IJalderiaComponentManager GetComponentManager(ConnectionInfo connectionParameters, TraceSource trace)
        {
            trace = trace ?? new TraceSource("Empty");

            if (connectionParameters == null)
                throw new ArgumentNullException("connectionParameters");

            if (connectionParameters.SecurityMode == null)
            {
                trace.TraceMessage(TraceEventType.Warning, "connectionParameters.SecurityValue was not set. Using default (Native) security");
                connectionParameters.SecurityMode = ConnectionInfo.DefalutSecurity;
            }

            if (connectionParameters.Port == 0)
                connectionParameters.SetPortBySecurity();

            trace.TraceMessage(TraceEventType.Information, "GetComponentManager: parameters.Port = {0}; parameters.Security = {1}", connectionParameters.Port, connectionParameters.SecurityMode);

            string host = GetHost(connectionParameters);
            if (connectionParameters.Account != null)
            {
                RemotingClient.Current.SetRemotingInfo(host, connectionParameters.SecurityMode.Value, new UserCredentialsProvider(connectionParameters.Account));
            }

            string serverWkoUrl = string.Format("{0}/componentManager", host);
            // Activator.GetObject only builds a proxy and does not contact the server, so an
            // unreachable server is not detected at this point.
            IJalderiaComponentManager componentManager = (IJalderiaComponentManager)Activator.GetObject(typeof(IJalderiaComponentManager), serverWkoUrl);

            trace.TraceMessage(TraceEventType.Information, "GetComponentManager: Got remote object");

            if (componentManager == null)
                throw new ApplicationException(string.Format("Cannot connect to the server name = {0}, port = {1}, channel type = {2}", connectionParameters.Host, connectionParameters.Port, connectionParameters.ChannelType));

            // Reading this property makes the first real remote call, so connection and
            // authentication errors surface here, inside Connect's try block.
            var serverRoleBasedSecurity = componentManager.RoleBasedSecurity;
            trace.TraceMessage(TraceEventType.Information, "GetComponentManager: Initialized proxy. componentManager.RoleBasedSecurity = {0}", serverRoleBasedSecurity);
            return componentManager;
        }

        private static string GetHost(ConnectionInfo connectionParameters)
        {
            return string.Format("tcp://{0}:{1}", connectionParameters.Host, connectionParameters.Port);
        }

        /// <summary>
        /// Zero, a missing key or unparsable text all give the default. For example, "abc" leaves
        /// port at 0, so defaultPort is returned.
        /// </summary>
        private static int ReadPort(string name, int defaultPort)
        {
            var configuration = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var configurationSetting = configuration.AppSettings.Settings[name];
            int port = 0;
            if (configurationSetting != null)
            {
                string value = configuration.AppSettings.Settings[name].Value;
                int.TryParse(value, out port);
            }

            if (port == 0)
            {
                port = defaultPort;
            }
            return port;
        }

		/// <summary>
		/// Builds "timestamp,type,pid tid,\"text\"" with a millisecond invariant-culture timestamp.
		/// The type is one letter, and any event type not listed stays "I". The message is passed
		/// through string.Format only when parameters are given, so braces in a bare message are
		/// kept as written.
		/// </summary>
		public static string FormatMessage(JalderiaEventType type, string message, params object[] parameters)
		{
			string typeString = "I";
			switch (type)
			{
				case JalderiaEventType.Information:
					break;
				case JalderiaEventType.Warning:
					typeString = "W";
					break;
				case JalderiaEventType.Error:
					typeString = "E";
					break;
				case JalderiaEventType.Debug:
					typeString = "D";
					break;
			}

			DateTime time = DateTime.Now;
			string date = time.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
			string text = parameters == null || parameters.Length == 0 ? message : string.Format(message, parameters);

			string result = String.Format("{0},{1},{2} {3},\"{4}\"", date, typeString, Process.GetCurrentProcess().Id, Thread.CurrentThread.ManagedThreadId, text);
			return result;
		}

		public static string FormatException(Exception e, string message, params object[] parameters)
		{
			// Line breaks in the exception text become spaces so the record fits on one line. The
			// optional message is appended after "; ".
			return string.Format("exception {0}{1}", e.ToString().Replace("\r\n", " ").Replace("\n", " "), message != null ? string.Format("; {0}", string.Format(message, parameters)) : "");
		}

		public static void TraceMessage(string message, params object[] parameters)
		{
			TraceMessage(JalderiaEventType.Information, message, parameters);
		}
		public static void TraceMessage(JalderiaEventType eventType, string message, params object[] parameters)
		{
			// Writes through System.Diagnostics.Trace listeners, not through the instance
			// TraceSource used by Connect.
			Trace.WriteLine(FormatMessage(eventType, message, parameters));
		}

		public static void TraceException(Exception e, string message, params object[] parameters)
		{
			Trace.WriteLine(FormatMessage(JalderiaEventType.Error, FormatException(e, message, parameters)));
		}

		#region Components 

		/// <summary>
		/// Fetches the component only while the field is null and then caches it. A null result
		/// from the server raises ApplicationException, and the field stays null so the next access
		/// asks again.
		/// </summary>
		private void GetComponent<T>(JalderiaComponentFlag componentFlag, ref T component) where T : class
		{
			if (component == null)
			{
				component = (T)(object)ComponentManager.GetComponent(componentFlag);
				if (component == null)
					throw new ApplicationException("cannot get " + componentFlag);
			}
		}

		#region Properties

		public IJalderiaComponentManager ComponentManager
		{
			get { return componentManager; }
		}

		public IJalderiaPolicyManager PolicyManager
		{
			// The directory component is cast to the other interfaces; a cast fails if the server
			// object does not implement them.
			get { return (IJalderiaPolicyManager)DirectoryManager; }
		}

		public IJalderiaStorageManager StorageManager
		{
			get { return (IJalderiaStorageManager)DirectoryManager; }
		}

		public IJalderiaDirectoryManager DirectoryManager
		{
			get
			{
				GetComponent(JalderiaComponentFlag.Directory, ref directoryManager);
				return directoryManager;
			}
		}

		public IJalderiaComponent TaskManager
		{
			get
			{
				GetComponent(JalderiaComponentFlag.TaskManager, ref taskManager);
				return taskManager;
			}
		}

		public IJalderiaEventManager EventManager
		{
			get
			{
				GetComponent(JalderiaComponentFlag.EventManager, ref eventManager);
				return eventManager;
			}
		}

		public IJalderiaStorageAttendant StorageAttendant
		{
			get
			{
				GetComponent(JalderiaComponentFlag.StorageAttendant, ref storageAttendant);
				return storageAttendant;
			}
		}

		public IJalderiaCredentialsManager CredentialsManager
		{
			[AllowedRole(Permission.ReadOnly)]
			get
			{
				GetComponent(JalderiaComponentFlag.CredentialsManager, ref credentialsManager);
				return credentialsManager;
			}
		}

		#endregion


		public IJalderiaStorage GetStorage(Guid storageId)
		{
			// Not cached: each call asks StorageAttendant again. The data managers below cast this
			// same storage object.
			return StorageAttendant.GetStorage(storageId);
		}
		
		public IJalderiaDataSessionManager GetDataSessionManager(Guid storageId)
		{
			return (IJalderiaDataSessionManager)GetStorage(storageId);
		}

		public IJalderiaDataItemManager GetDataItemManager(Guid storageId)
		{
			return (IJalderiaDataItemManager)GetStorage(storageId);
		}

		public IJalderiaDataStreamManager GetDataStreamManager(Guid storageId)
		{
			return (IJalderiaDataStreamManager)GetStorage(storageId);
		}

		public IJalderiaSearchable JalderiaSearchable
		{
			get { return (IJalderiaSearchable)DirectoryManager; }
		}

		#endregion

		#region Platform

		/// <summary>
		/// Returns true if the platform value classified as Linux or Unix/MacOSX
		/// Win7 and WinXP identified as Windows (Win32NT)
		/// </summary>
		public static bool IsLinux
		{
			get
			{
				PlatformID platform = Environment.OSVersion.Platform;
				return
					platform == PlatformID.MacOSX ||
					platform == PlatformID.Unix ||
					(int)platform == 128;
			}
		}

		public static bool IsLinuxLiveCD()
		{
			// Decided by a marker file, checked on every call.
			return File.Exists("/usr/local/custom/LiveCD");
		}

		public static bool IsWindowsPE()
		{
			// Windows PE is detected by the presence of the MiniNT key; the result is cached after
			// the first check.
			if (isWindowsPE == null)
			{
				using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\MiniNT"))
				{
					isWindowsPE = regKey != null;
				}
			}
			return isWindowsPE.Value;
		}

		#endregion
	}
}
