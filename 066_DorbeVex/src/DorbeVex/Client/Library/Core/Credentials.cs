/*
 * Holds an account's login and password as read-only values. Only code in the same assembly can
 * create one, and ToString shows just the login.
 */
using DorbeVex.Client.Library.DAC;
using DorbeVex.Client.Library.Core;
using DorbeVex.Common;
using DorbeVex.Common.DB;

namespace DorbeVex.Client.Library.Core 
{
    /// <summary>
    /// Login and password of an account
    /// </summary>
    public class Credentials {
        private string login;
        private string password;

        internal Credentials(string login, string password) {

            // Only the login is checked here; the password is stored exactly as given.
            Guard.AgainstNullOrEmpty( login, "Login");

            this.login = login;
            this.password = password;
        }


        public string Login {
            get { return login; }
        }

        public string Password {
            get { return password; }
        }

        public override string ToString() {
            return login;
        }
	}
}
