using System.Collections;
using System.Runtime.Remoting.Channels;

namespace Jalderia.Common.Security
{
	/// <summary>
	/// Provides the server authorisation channel sink.
	/// </summary>
	public class AuthorisationServerChannelSinkProvider : IServerChannelSinkProvider
	{
		#region Properties

		/// <summary>
		/// Gets the token services.
		/// </summary>
		/// <value>
		/// The token services.
		/// </value>
		public ITokens TokenServices { get; private set; }

		#endregion

		/// <summary>
		/// Sink's trace source
		/// </summary>
		private System.Diagnostics.TraceSource traceSource;
		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorisationServerChannelSinkProvider"/> class.
		/// </summary>
		public AuthorisationServerChannelSinkProvider(System.Diagnostics.TraceSource sinkTraceSource, ITokens tokenService)
		{
			// Both constructors keep only the trace source and token service; configuration
			// properties and provider data are ignored.
			this.traceSource = sinkTraceSource;
			this.TokenServices = tokenService;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="AuthorisationServerChannelSinkProvider" /> class.
		/// </summary>
		/// <param name="properties">The properties.</param>
		/// <param name="providerData">The provider data.</param>
		/// <param name="sinkTraceSource">The sink trace source.</param>
		/// <param name="tokenService">The token service.</param>
		public AuthorisationServerChannelSinkProvider(IDictionary properties, ICollection providerData, System.Diagnostics.TraceSource sinkTraceSource, ITokens tokenService)
			: this(sinkTraceSource, tokenService)
		{
		}

		/// <summary>
		/// Gets or sets the next sink
		/// </summary>
		/// <value>The next.</value>
		public IServerChannelSinkProvider Next { get; set; }

		#endregion

		#region Implementation of IServerChannelSinkProvider

		/// <summary>
		/// Returns a channel sink that is capable of processing server-side messages and streams.
		/// </summary>
		/// <param name="channel">The channel that is currently creating server sinks.</param>
		/// <returns>
		/// A <see cref="T:System.Runtime.Remoting.Channels.IServerChannelSink" /> that is the first sink in the chain.
		/// </returns>
		public IServerChannelSink CreateSink(IChannelReceiver channel)
		{
			// Builds the rest of the chain first, then puts the authorisation sink in front of it,
			// so every request is checked before later sinks run.
			IServerChannelSink first;

			// there are no more sinks, create ours as last one (not expected)
			if (this.Next == null)
			{
				// Without a next provider the authorisation sink is last in the chain and has no
				// sink to forward to.
				var auth = new AuthorisationServerChannelSink(null, this.traceSource, this.TokenServices);
				return auth;
			}

			first = this.Next.CreateSink(channel);
			// A null from further down is passed on, and no authorisation sink is created.
			if (first == null)// an error has occurred down the chain
				return null;
			else
			{
				var auth = new AuthorisationServerChannelSink(first, this.traceSource, this.TokenServices);
				return auth;
			}
		}

		/// <summary>
		/// Returns the channel-specific data that is available in the <see cref="T:System.Runtime.Remoting.Channels.IChannelDataStore" /> parameter.
		/// </summary>
		/// <param name="channelData">A <see cref="T:System.Runtime.Remoting.Channels.IChannelDataStore" /> object that contains the channel-specific data.</param>
		/// <PermissionSet>
		/// <IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.3600.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter" />
		/// </PermissionSet>
		public void GetChannelData(IChannelDataStore channelData) { }

		#endregion
	}
}
