using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Services;
using System.Security.Principal;
using System.Threading;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
	/// <summary>
	/// Server sink that works out the role a remoted method requires and checks the caller's
	/// session token against it. Only then does it hand the call to the next sink; refused calls
	/// complete here with a null response message.
	/// </summary>
	class AuthorisationServerChannelSink : BaseChannelSinkWithProperties, IServerChannelSink
	{
		#region Properties

		/// <summary>
		///		Checked namespace's prefix
		/// </summary>
		const string SystemNamespacePrefix = "System";

		/// <summary>
		/// Gets the token services.
		/// </summary>
		/// <value>
		/// The token services.
		/// </value>
		public ITokens TokenServices { get; private set; }

		#endregion

		#region Fields

		/// <summary>
		/// Required permission per method, filled on first call. It is concurrent because remoting
		/// can dispatch calls on several threads at once.
		/// </summary>
		readonly ConcurrentDictionary<MethodBase, Permission> securityAttributesCache = new ConcurrentDictionary<MethodBase, Permission>();

		private readonly IServerChannelSink next;

		/// <summary>
		/// Sink's trace source
		/// </summary>
		private System.Diagnostics.TraceSource traceSource;

		#endregion
		
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorisationServerChannelSink" /> class.
		/// </summary>
		/// <param name="nextSink">The next sink.</param>
		/// <param name="sinkTraceSource">The sink trace source.</param>
		/// <param name="tokenService">The token service.</param>
		public AuthorisationServerChannelSink(IServerChannelSink nextSink, System.Diagnostics.TraceSource sinkTraceSource, ITokens tokenService)
		{
			this.next = nextSink;
			this.TokenServices = tokenService;
			this.traceSource = sinkTraceSource;
		}

		#endregion

		#region Implementation of IServerChannelSink

		/// <summary>
		/// Returns the next server channel sink in the receiving server channel sink chain.
		/// </summary>
		/// <returns>
		/// The next server channel sink in the receiving server channel sink chain.
		/// </returns>
		public IServerChannelSink NextChannelSink
		{
			get { return this.next; }
		}

		/// <summary>
		/// Processes the message.
		/// </summary>
		/// <param name="sinkStack">The sink stack.</param>
		/// <param name="requestMsg">The request MSG.</param>
		/// <param name="requestHeaders">The request headers.</param>
		/// <param name="requestStream">The request stream.</param>
		/// <param name="responseMsg">The response MSG.</param>
		/// <param name="responseHeaders">The response headers.</param>
		/// <param name="responseStream">The response stream.</param>
		/// <returns>
		/// A <see cref="T:System.Runtime.Remoting.Channels.ServerProcessing" /> value that indicates the state of the response that is produced by calling <see cref="M:System.Runtime.Remoting.Channels.IServerChannelSink.ProcessMessage(System.Runtime.Remoting.Channels.IServerChannelSinkStack,System.Runtime.Remoting.Messaging.IMessage,System.Runtime.Remoting.Channels.ITransportHeaders,System.IO.Stream,System.Runtime.Remoting.Messaging.IMessage@,System.Runtime.Remoting.Channels.ITransportHeaders@,System.IO.Stream@)" />.
		/// </returns>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter" />
		/// </PermissionSet>
		public ServerProcessing ProcessMessage(IServerChannelSinkStack sinkStack, 
			IMessage requestMsg, 
			ITransportHeaders requestHeaders, 
			Stream requestStream, 
			out IMessage responseMsg, 
			out ITransportHeaders responseHeaders, 
			out Stream responseStream)
		{
			// Pushed on entry and popped before returning on every path that does not throw,
			// including refusals.
			sinkStack.Push(this, null);

			// processing incoming request: calling method
			var result = ServerProcessing.Complete;
			// Out parameters need a value on every path; they stay null when the call is refused
			// before reaching the next sink.
			responseMsg = null;
			responseHeaders = null;
			responseStream = null;

			string callingName;
			var neededRole = GetRequiredRole(requestMsg, out callingName);

			bool isAuthorised;
			Token tokenObj = null;

			// check authentication
			if (neededRole != Permission.Anonymous)	// if anonymous we don't check token and go further
			{
				// A missing "sc_aid" header reads as Guid.Empty, which CheckToken reports as
				// EmptyId.
				var tokenId = requestHeaders.ReadGuid("sc_aid", Guid.Empty);

				TokenCheckResult resultCode;
				// Any result other than Valid, including an unknown or expired token, is answered
				// with AuthenticationRequired so the client can repeat the handshake.
				if ((resultCode = this.CheckToken(tokenId, out tokenObj)) == TokenCheckResult.Valid)
				{
					// check for enough authorisation rights
					if (IsEnoughRights(tokenObj.Permission, neededRole))
						isAuthorised = true;
					else
					{
						string errInfo = string.Format("Access to method '{0}' for caller '{4}' denied - client '{1}' permission '{2}' is less then required '{3}'",
										callingName, tokenObj.Name, tokenObj.Permission, neededRole, requestHeaders.ReadString("sc_ci"));

						this.traceSource.TraceMessage(System.Diagnostics.TraceEventType.Warning, errInfo);
						// Here resultCode is always Valid, since the token was accepted and only
						// the permission fell short.
						result = this.SendEmptyToClient(SecureTransaction.AccessDenied, resultCode,
							out responseMsg, out responseHeaders, out responseStream, requestHeaders, errInfo);
						isAuthorised = false;
					}
				}
				else
				{
					string errInfo = string.Format("Cannot call method '{0}' permission '{1}' for caller '{2}' because token is not valid ({3}), authentication handshake required",
									   callingName, neededRole, requestHeaders.ReadString("sc_ci"), resultCode);

					this.traceSource.TraceMessage(System.Diagnostics.TraceEventType.Information, errInfo);
					result = this.SendEmptyToClient(SecureTransaction.AuthenticationRequired, resultCode,
							out responseMsg, out responseHeaders, out responseStream, requestHeaders, errInfo);
					isAuthorised = false;
				}
			}
			else
				isAuthorised = true;

			// call method only if client is authorised for method call
			if (isAuthorised)
			{
				// The principal is saved and restored in finally so the thread does not keep the
				// caller's identity after the call, even if the next sink throws.
				var origPrincipal = Thread.CurrentPrincipal;

				try
				{
					var callerSysInfo = requestHeaders.ReadString("sc_sinf");
					// Anonymous calls carry no token, so they run under an identity built from
					// Token.Empty.
					Thread.CurrentPrincipal = new JalderiaPrincipal(new JalderiaIdentity(tokenObj ?? Token.Empty), callerSysInfo);

					result = this.next.ProcessMessage(sinkStack, 
						requestMsg, 
						requestHeaders, 
						requestStream, 
						out responseMsg, 
						out responseHeaders, 
						out responseStream);
				}
				finally
				{
					Thread.CurrentPrincipal = origPrincipal;
				}
			}

			sinkStack.Pop(this);

			return result;
		}

		/// <summary>
		/// Determines whether permission is enough and return properly result
		/// </summary>
		/// <param name="userPermission">The user permission.</param>
		/// <param name="requiredPermission">The required permission.</param>
		/// <returns>True if the user permission contains the required one.</returns>
		protected static bool IsEnoughRights(Permission userPermission, Permission requiredPermission)
		{
			// True only when every bit of the required value is also set in the user's value. A
			// required value with no bits set passes for any user.
			return userPermission.HasFlag(requiredPermission);
		}

		/// <summary>
		/// Checks the token.
		/// </summary>
		/// <param name="userTokenId">The user token id.</param>
		/// <param name="current">The current token.</param>
		/// <returns>The result of the token check.</returns>
		private TokenCheckResult CheckToken(Guid userTokenId, out Token current)
		{
			// current stays null for EmptyId and NotExist but holds the found token for Expired.
			current = null;
			if (userTokenId == Guid.Empty)
				return TokenCheckResult.EmptyId;

			current = this.TokenServices.GetToken(userTokenId);

			if (current == null)
				return TokenCheckResult.NotExist;

			if (!current.IsValid)
				return TokenCheckResult.Expired;

			return TokenCheckResult.Valid;
		}

		/// <summary>
		/// Returns the response stream that is used for sending a response to a client.
		/// </summary>
		/// <param name="sinkStack">The <see cref="T:System.Runtime.Remoting.Channels.IServerResponseChannelSinkStack" /> to return the response stream to.</param>
		/// <param name="state">Contains information about the handling of both the request and response.</param>
		/// <param name="msg">The <see cref="T:System.Runtime.Remoting.Messaging.IMessage" /> which represents the response message.</param>
		/// <param name="headers">The <see cref="T:System.Runtime.Remoting.Channels.ITransportHeaders" /> that are added to the response sent to the client.</param>
		/// <returns>
		/// The <see cref="T:System.IO.Stream" /> that is used for sending a response to a client.
		/// </returns>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter" />
		/// </PermissionSet>
		public Stream GetResponseStream(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers)
		{
			return null;
		}

		/// <summary>
		/// Asynchronously processes the response message, headers, and stream.
		/// </summary>
		/// <param name="sinkStack">The <see cref="T:System.Runtime.Remoting.Channels.IServerResponseChannelSinkStack" /> that maintains the sink stack.</param>
		/// <param name="state">Contains information about the handling of both the request and response.</param>
		/// <param name="msg">The <see cref="T:System.Runtime.Remoting.Messaging.IMessage" /> which represents the response message.</param>
		/// <param name="headers">The <see cref="T:System.Runtime.Remoting.Channels.ITransportHeaders" /> which represents the headers that are added to the response sent to the client.</param>
		/// <param name="stream">The <see cref="T:System.IO.Stream" /> that represents the response for the client.</param>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter" />
		/// </PermissionSet>
		public void AsyncProcessResponse(IServerResponseChannelSinkStack sinkStack, object state, IMessage msg, ITransportHeaders headers, Stream stream)
		{
			// Only the synchronous ProcessMessage path is handled; an asynchronous response
			// through this sink fails here.
			throw new NotSupportedException("Async processing of the remoting messages is not supported yet");
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Gets the needed authentication level for specified remoting desicrptor hodler
		/// </summary>
		/// <param name="requestMsg">Message holder object</param>
		/// <param name="callingName">If not null, contain name of the called server type and method</param>
		/// <returns>Needed privelegies to call method</returns>
		private Permission GetRequiredRole(IMessage requestMsg, out string callingName)
		{
			// Anything that is not a method call is held to Administrator.
			var calledMethod = requestMsg as IMethodCallMessage;
			if (calledMethod == null)
			{
				callingName = "NullMethod";
				return Permission.Administrator;
			}

			var calledMethodBase = calledMethod.MethodBase;

			// Methods on types with no namespace, or a namespace starting with "System" in any
			// case, need no token. They are checked before the cache and never cached.
			if (IsIgnorableNamespace(calledMethodBase.DeclaringType))
			{
				callingName = string.Format("[{0}|system].{1}", calledMethodBase.ReflectedType.FullName, calledMethod.MethodBase.Name);
				return Permission.Anonymous;
			}

			Permission resultPermission;
			// The tags "system", "cashe" and "type/remote type" in callingName only show in traces
			// how the permission was found.
			if (securityAttributesCache.TryGetValue(calledMethodBase, out resultPermission))
			{
				callingName = string.Format("[{0}|cashe].{1}", calledMethodBase.ReflectedType.FullName, calledMethodBase.Name);
				return resultPermission;
			}

			// Lookup order: attribute on the method, then the server type registered for the URI,
			// then Administrator as the fallback.
			Permission result = Permission.Administrator;
			var secAttribs = calledMethod.MethodBase.GetCustomAttributes(typeof(AllowedRoleAttribute), true);
			switch (secAttribs.Length)
			{
				case 0:
					string remoteTypeName;
					// With no attribute on the method, the type behind the URI decides. If it has
					// none, or more than one, Administrator is kept.
					if (!ReadFromTargetTypeDefinition(calledMethod.Uri, ref result, out remoteTypeName))
						result = Permission.Administrator;

					callingName = string.Format("[{0}/{1}].{2}", calledMethodBase.ReflectedType.FullName, remoteTypeName, calledMethod.MethodBase.Name);
					// The result depends on the server type behind the URI, so it is not cached
					// per method.
					return result;
				case 1:
					AllowedRoleAttribute attr = (AllowedRoleAttribute)secAttribs[0];
					result = attr.Permission;

					callingName = string.Format("{0}.{1}", calledMethodBase.ReflectedType.FullName, calledMethod.MethodBase.Name);
					break;
				default:
					callingName = string.Format("{0}.{1}", calledMethodBase.ReflectedType.FullName, calledMethod.MethodBase.Name);

					this.traceSource.TraceMessage(System.Diagnostics.TraceEventType.Error, "Thre are '{0}' attributes for method '{1}' -> it's not allowed, throw", secAttribs.Length, callingName);
					// More than one AllowedRole attribute (inherited ones count, since the lookup
					// passes true) fails the call instead of picking one.
					throw new InvalidOperationException("Multiple 'AllowedRole' attributes does not supported");
			}

			// If two threads resolve the same method at once, TryAdd keeps the first value; both
			// computed the same permission.
			this.securityAttributesCache.TryAdd(calledMethodBase, result);
			this.traceSource.TraceMessage(System.Diagnostics.TraceEventType.Verbose, "[AutorisationSink] Method '{0}' permission '{1}' cached, total '{2}'", callingName, result, this.securityAttributesCache.Count);
			return result;
		}

		/// <summary>
		/// Tries to read remotetype definition
		/// </summary>
		/// <param name="uri">The remoting objects Uri</param>
		/// <param name="result">Needed privelegies to call method</param>
		/// <param name="remoteTypeName">Full name of the remote server type</param>
		/// <returns>True - if privelegies found, false - otherwise</returns>
		private bool ReadFromTargetTypeDefinition(string uri, ref Permission result, out string remoteTypeName)
		{
			// A server type in an ignorable namespace makes the call anonymous here as well.
			Type remoteType = RemotingServices.GetServerTypeForUri(uri);
			remoteTypeName = remoteType.FullName;
			if (IsIgnorableNamespace(remoteType))
			{
				result = Permission.Anonymous;
				return true;
			}

			object[] secAttribs = remoteType.GetCustomAttributes(typeof(AllowedRoleAttribute), true);
			if (secAttribs.Length == 1)
			{
				result = ((AllowedRoleAttribute)secAttribs[0]).Permission;
				return true;
			}

			return false;
		}

		/// <summary>
		/// A null type or a type without a namespace counts as ignorable, so its calls run without
		/// a token check.
		/// </summary>
		static bool IsIgnorableNamespace(Type targetType)
		{
			if (targetType == null || targetType.Namespace == null ||
				targetType.Namespace.StartsWith(SystemNamespacePrefix, StringComparison.InvariantCultureIgnoreCase))
				return true;

			return false;
		}

		/// <summary>
		/// Refusal reply: sets "sc_att", "sc_atr" and optionally "sc_adinfo" on requestHeaders,
		/// gives empty response headers and returns Complete, so no later sink sees the call.
		/// </summary>
		private ServerProcessing SendEmptyToClient(SecureTransaction transactType,
													TokenCheckResult tokenValidity,
													out IMessage responseMsg,
													out ITransportHeaders responseHeaders,
													out Stream responseStream,
													ITransportHeaders requestHeaders,
													string info = null)
		{
			responseStream = null;
			responseHeaders = new TransportHeaders();

			requestHeaders.SetValue("sc_att", transactType)
						  .SetValue("sc_atr", tokenValidity);

			// "sc_adinfo" is set only for non-empty text.
			if(!string.IsNullOrEmpty(info))
				requestHeaders["sc_adinfo"] = info;

			responseMsg = null;
			return ServerProcessing.Complete;
		}

		#endregion
	}
}
