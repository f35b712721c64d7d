/*
 * Account subclass built with the fixed login "NullAccount" and no password.
 */
using VALSAFEN.Client.Core.Secure;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Web.Impl;

namespace VALSAFEN.Client.Core.AccountManagement.User
{
    public class NullAccount : Account
    {
        public NullAccount()
            : base("NullAccount")
        {
        }
    }
}
