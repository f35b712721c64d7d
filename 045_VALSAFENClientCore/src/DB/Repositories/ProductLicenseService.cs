/*
 * Reports whether the account behind the stored credentials holds a license for a product. It
 * caches the license list fetched through the auth service and fetches it again when there is no
 * cache, the timer was never started, or the cache is older than one hour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using VALSAFEN.Client.Core.AccountManagement;
using Operations.Logger;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using DorbeVex.ObraLio.Contracts;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public class ProductLicenseService : IProductLicenseService
    {
        private readonly IAuth _auth;
        private readonly Credentials _credentials;
        private List<ProductLicense> _licenses;
        private readonly Stopwatch _lastLicensesUpdate = new Stopwatch();

        public ProductLicenseService(IAuth auth, Credentials credentials)
        {
            Guard.AgainstNull(auth, "auth");
            Guard.AgainstNull(credentials, "credentials");

            _auth = auth;
            _credentials = credentials;
        }

        public bool HasLicense(Products product)
        {
            // The field is read once, so the check and the lookup below use the same list even if
            // another call replaces the field meanwhile.
            List<ProductLicense> licenses = _licenses;

            // A fetch is needed when there is no cache yet, the stopwatch has never run, or more
            // than an hour has passed. For example, at 61 minutes elapsed the list is reloaded.
            if (licenses == null || !_lastLicensesUpdate.IsRunning || _lastLicensesUpdate.Elapsed > TimeSpan.FromHours(1))
            {
                // The empty default means a thrown fetch makes this call report no license. The
                // cache and timer stay unchanged, so the next call tries again.
                licenses = new List<ProductLicense>();

                try
                {
                    licenses = _auth.GetLicenses(_credentials);

                    _licenses = licenses;
                    // The timer restarts only after a successful fetch, so the one-hour window
                    // counts from the last good load.
                    _lastLicensesUpdate.Restart();
                }
                catch (Exception ex)
                {
                    _log.Error(ex, "Error fetching license information.");
                }
            }

            return licenses.FindAll(l => l.Product == product).Count > 0;
        }

        private static readonly ILog _log = ((ILogManager)Context.I.LogManager).GetLog(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
