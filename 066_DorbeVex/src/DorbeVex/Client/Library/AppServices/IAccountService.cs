using System.Collections.Generic;
using DorbeVex.Client.Library.Core.User;
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace DorbeVex.Client.Library.AppServices
{
    /// <summary>
    /// Application service providing utilities for a client account.
    /// </summary>
    public interface IAccountService
    {
        /// <summary>
        /// Perform an authentication pass for given credentials.
        /// </summary>
        Account Authenticate(UserCredentials credentials);

        /// <summary>
        /// Get the licenses corresponding to the user's credentials.
        /// </summary>
        List<ProductLicense> GetLicenses(string userName, string password);
    }
}
