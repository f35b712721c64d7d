/*
 * Holds a domain-qualified login with its password. Both are set once in the constructor and
 * exposed through read-only properties.
 */
namespace DorbeVex.Client.Library.Core.TaskScheduler
{
    public class WindowsCredentials
    {
        private readonly string domainAndLogin;
        private readonly string password;

        public WindowsCredentials(string domainAndLogin, string password)
        {
            this.domainAndLogin = domainAndLogin;
            this.password = password;            
        }

        public string DomainAndLogin
        {
            get { return domainAndLogin; }
        }

        public string Password
        {
            get { return password; }
        }
    }
}
