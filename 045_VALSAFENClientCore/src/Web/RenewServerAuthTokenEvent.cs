/*
 * Immutable message carrying a renewed auth token for one account login; waiters match replies by
 * AccountLogin.
 */
namespace VALSAFEN.Client.Core.Web
{
	public class RenewServerAuthTokenEvent
	{
		private readonly string _accountLogin;
		private readonly string _authToken;

		public string AccountLogin { get { return _accountLogin; } }
		public string AuthToken { get { return _authToken; } }

		public RenewServerAuthTokenEvent(string accountLogin, string authToken)
		{
			_accountLogin = accountLogin;
			_authToken = authToken;
		}
	}
}
