/*
 * Answers whether a license exists for a given Products value.
 */
using VALSAFEN.Contracts.Pelnotia.UserAccount;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IProductLicenseService
    {
        bool HasLicense(Products product);
    }
}
