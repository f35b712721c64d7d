/*
 * Builds the WCF binding for the backup service URL, pairing binary message encoding with a
 * named-pipe transport, or a TCP transport carrying the same limits when the URL is net.tcp.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Ixvetor.SlimPlatform.Wrapper.Shared.WCFInterface;

namespace Ixvetor.SlimPlatform.Wrapper.Shared
{
	public static class BaremetalBackupBinding
	{
		public static Binding CreateBinding()
		{
			// Quotas are raised far above the defaults so large or deeply nested messages are not
			// rejected while reading.
			var messageEncoding = new BinaryMessageEncodingBindingElement()
			{
				ReaderQuotas =
				{
					MaxDepth = 999999999,
					MaxStringContentLength = 999999999,
					MaxArrayLength = 999999999,
					MaxBytesPerRead = 999999999,
					MaxNameTableCharCount = 999999999
				}
			};
			var transportBinding = new NamedPipeTransportBindingElement()
			{
				ChannelInitializationTimeout = TimeSpan.FromSeconds(60),
				MaxReceivedMessageSize = int.MaxValue,
				MaxBufferSize = int.MaxValue,
				MaxBufferPoolSize = int.MaxValue,
				TransferMode = TransferMode.Buffered
			};
			// Typed as the shared base class so either transport can go into the binding.
			ConnectionOrientedTransportBindingElement transport = transportBinding;
			// The match ignores case; any other scheme, such as net.pipe, keeps the named pipe.
			if (URLs.BaremetalBackupUrl.StartsWith("net.tcp:", StringComparison.OrdinalIgnoreCase))
			{
				// The URL settings chose TCP: the same transport settings over it.
				transport = new TcpTransportBindingElement()
				{
					ChannelInitializationTimeout = transportBinding.ChannelInitializationTimeout,
					MaxReceivedMessageSize = transportBinding.MaxReceivedMessageSize,
					MaxBufferSize = transportBinding.MaxBufferSize,
					MaxBufferPoolSize = transportBinding.MaxBufferPoolSize,
					TransferMode = transportBinding.TransferMode
				};
			}
			
			// With an unlimited ReceiveTimeout, an idle channel is never closed for waiting too
			// long.
			var binding = new CustomBinding(messageEncoding, transport)
			{
				ReceiveTimeout = TimeSpan.MaxValue,
				SendTimeout = TimeSpan.FromSeconds(60),
				OpenTimeout = TimeSpan.FromSeconds(60),
				CloseTimeout = TimeSpan.FromSeconds(60)
			};

			return binding;
		}
	}
}
