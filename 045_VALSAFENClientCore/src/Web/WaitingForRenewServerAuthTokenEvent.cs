/*
 * Blocks a caller until a RenewServerAuthTokenEvent for the given account login arrives through
 * the event aggregator, then returns its token. Request subscribes a fresh waiter, publishes it,
 * and waits on a ManualResetEvent. Handle sets that event once a reply with the same login comes
 * in, and ignores replies for other logins.
 */
using System;
using System.Threading;
using Caliburn.Micro;
using Operations;
using VALSAFEN.Client.Core.Exceptions;
using Operations.Logger;
using VALSAFEN.SharedContext.Logging;

namespace VALSAFEN.Client.Core.Web
{
	public class WaitingForRenewServerAuthTokenEvent : Logged, IHandle<RenewServerAuthTokenEvent>
	{
		private readonly string _accountLogin;
		private readonly ManualResetEvent _mre = new ManualResetEvent(false);

		private RenewServerAuthTokenEvent _message;

		public string AccountLogin { get { return _accountLogin; } }

		public WaitingForRenewServerAuthTokenEvent(string accountLogin)
		{
			_accountLogin = accountLogin;
		}

		public void Handle(RenewServerAuthTokenEvent message)
		{
			if (message.AccountLogin != _accountLogin)
				return;

			Context.I.LogManager.EventAggregator.Unsubscribe(this);

			_message = message;
			_mre.Set();
		}

		public static string Request(string accountLogin)
		{
			var owner = new WaitingForRenewServerAuthTokenEvent(accountLogin);

			using (owner.Operation(logLevel: Operations.Logger.LogLevel.Debug))
			{
				try
				{
					Context.I.LogManager.EventAggregator.Subscribe(owner);
					// Subscribing before publishing ensures that a reply handled synchronously
					// during publishing is not lost.
					owner.PublishOnCurrentThread();

					// A reply that does not come within the SDK channel's 60-second send
					// timeout ends the wait with the exception below.
					if (owner._mre.WaitOne(TimeSpan.FromSeconds(60)))
						return owner._message.AuthToken;

					throw new WaitingForRenewServerAuthTokenExpiredException();
				}
				finally
				{
					// Unsubscribing again here covers timeouts and failures, where Handle never
					// ran.
					Context.I.LogManager.EventAggregator.Unsubscribe(owner);
				}
			}
		}
	}
}
