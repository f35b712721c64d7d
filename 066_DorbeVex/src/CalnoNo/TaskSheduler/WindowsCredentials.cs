/*
 * Stores a domain-and-login string and a password given to the constructor and exposes both
 * read-only, without checking or changing them.
 */
namespace CalnoNo.TaskSheduler
{
	/// <summary>
	/// Summary description for WindowsCredentials.
	/// </summary>
	public class WindowsCredentials
	{
		private string _domainAndLogin;
		private string _password;

		public WindowsCredentials(string domainAndLogin, string password)
		{
			_domainAndLogin = domainAndLogin;
			_password = password;
		}

		public string DomainAndLogin
		{
			get {				
				return _domainAndLogin;
			}
		}

		public string Password
		{
			get {				
				return _password;
			}
		}

	}
}
