/*
 * Routes each call made on a transparent proxy of T to the channel of the owner's current
 * WebService<T>. It rebuilds that service when the binding's backup server host changes, and
 * retries failed calls with a growing wait. Invoke decides whether retries apply and ImplInvoke
 * performs one call; after a classified failure, TryRecreateWebService asks the binding for a new
 * server name and swaps the owner's Service. The owner's Service property is the shared state, and
 * the constructor sets it first so every later call has a channel. Calls whose arguments or return
 * type involve IAsyncResult are not retried and cause no service switch, so a Begin and its End
 * stay on one channel.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Contracts.Shared;
using IMessage = System.Runtime.Remoting.Messaging.IMessage;

namespace VALSAFEN.Client.Core.Web
{
	public class BackupServerInterceptor<T> : RealProxy, System.Runtime.Remoting.IRemotingTypeInfo
	{
		private readonly IWebServiceOwner<T> _webServiceOwner;
		private readonly IWebBinding _binding;

		private readonly int _timeoutSec;
		private readonly MessageVersion _messageVersion;

		private Operations.Logger.ILog log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Proxying MarshalByRefObject and answering true in CanCastTo is what lets the transparent
		/// proxy be cast to the interface T.
		/// </summary>
		public BackupServerInterceptor(IWebServiceOwner<T> webServiceOwner, IWebBinding binding, int timeoutSec, MessageVersion messageVersion)
			: base(typeof(MarshalByRefObject))
		{
			_webServiceOwner = webServiceOwner;
			_binding = binding;
			_timeoutSec = timeoutSec;
			_messageVersion = messageVersion;
			CreateAndSetNewWebService();
		}

		public override IMessage Invoke(IMessage msg)
		{
			var cause = WebFailCause.Unknown;
			var isAsync = false;

			var failOverWebService = _webServiceOwner as IFailOverWebService<T>;
			// If the owner is not an IFailOverWebService, or its Attempts is null or not positive,
			// the call runs once and any failure propagates unchanged.
			if (failOverWebService == null || failOverWebService.Attempts == null || failOverWebService.Attempts <= 0)
				return ImplInvoke(msg, out cause, out isAsync);

			var rnd = new Random();
			var attempts = 0;

			IMessage result;
			while (true)
			{
				try
				{
					result = ImplInvoke(msg, out cause, out isAsync);
					break;
				}
				catch (UnableToRefreshAccountInfoException)
				{
					throw;
				}
				catch (Exception ex)
				{
					// Retries stop when the channel is closed, closing or faulted, when the
					// failure cause was not classified, when the limit is reached or when the call
					// is asynchronous; with Attempts 3 the call runs at most four times.
					if (IsServiceAborted() || cause == WebFailCause.Unknown || attempts >= failOverWebService.Attempts.Value || isAsync)
						throw;
					
					log.Debug(ex, "Error during request, retry coming.");
				}

				// Waits grow by 5 seconds per retry (5, 10, ... 60); from the 13th retry on they
				// become 50 to 69 seconds, and the channel is checked for abort every half second.
				int sec = (attempts + 1) * 5;
				if (sec > 60)
				{
					sec = 50 + rnd.Next(20);
				}
				log.Debug("Waiting {0} seconds before retry #{1}", sec, attempts + 1);
				for (int i = 0; i < 2 * sec; i++)
				{
					if (IsServiceAborted())
						break;
					Thread.Sleep(500);
				}
				log.Debug("Wait finished. Retrying.");
				++attempts;
			}
			return result;
		}

		private IMessage ImplInvoke(IMessage msg, out WebFailCause cause, out bool isAsync)
		{
			cause = WebFailCause.Unknown;

			var methodCallMessage = (IMethodCallMessage)msg;
			var method = methodCallMessage.MethodBase;
			var args = methodCallMessage.Args;
			isAsync = (args ?? new object[0]).Any(it => it is IAsyncResult)
					  || method is MethodInfo && (method as MethodInfo).ReturnType == typeof(IAsyncResult);

			// A host mismatch means the binding now points at another backup server, so
			// synchronous calls rebuild the service before calling.
			if (!isAsync && !string.Equals(_webServiceOwner.Service.Address.Host, new Uri(_binding.Url<T>()).Host, StringComparison.OrdinalIgnoreCase))
				CreateAndSetNewWebService();

			try
			{
				object result = method.Invoke(_webServiceOwner.Service.Channel, args);
				_binding.MarkConnectionToBackupServerAsSuccess();

				var parameterCount = args == null ? 0 : args.Length;

				return new ReturnMessage(result, args, parameterCount, methodCallMessage.LogicalCallContext, methodCallMessage);
			}
			catch (TargetInvocationException e)
			{
				var ex = e.InnerException ?? e;

				log.Info(ex);
				if (IsServiceAborted())
					throw ex;

				cause = WebCommunicationException.GetWebFailCause(ex, log);

				if (cause != WebFailCause.Unknown && !isAsync)
					TryRecreateWebService();

				// When there is an inner exception, the caller sees the service's own error rather
				// than the reflection wrapper.
				if (e.InnerException == null)
					throw;

				throw ex;
			}
		}

		private void TryRecreateWebService()
		{
			if (IsServiceAborted())
				return;
			try
			{
				// A false result means the server name did not change, so the current service is
				// kept.
				if (!_binding.TryUpdateBackupServerName(_webServiceOwner.Service.Address.Host))
					return;

				if (IsServiceAborted())
					return;

				CreateAndSetNewWebService();
			}
			catch (UnableToRefreshAccountInfoException)
			{
				throw;
			}
			catch (Exception ex)
			{
				log.Info(ex);
			}
		}

		private bool IsServiceAborted()
		{
			var individualService = (IClientChannel)_webServiceOwner.Service.Channel;
			return individualService.State == CommunicationState.Closed ||
				   individualService.State == CommunicationState.Closing ||
				   individualService.State == CommunicationState.Faulted;
		}

		private void CreateAndSetNewWebService()
		{
			_webServiceOwner.Service = new WebService<T>(_binding.Url<T>(), _messageVersion, _timeoutSec);
		}


		public string TypeName { get; set; }

		public bool CanCastTo(Type fromType, object o)
		{
			return true;
		}
	}
}
