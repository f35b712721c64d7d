/*
 * Factory for IAuth instances; account code calls Create through Global.AuthServiceFactory
 * whenever it needs a service.
 */
using VALSAFEN.Client.Core.Internet;
using VALSAFEN.Client.Core.Web.Impl;
using DorbeVex.ObraLio.Contracts;
using VALSAFEN.Client.Core.AppServices;
using VALSAFEN.Contracts.Pelnotia.DataContracts.Mfa;
using VALSAFEN.Contracts.Pelnotia.UserAccount;
using static System.String;

namespace VALSAFEN.Client.Core.AccountManagement
{
    public interface IAuthServiceFactory
    {
        IAuth Create();
    }
}
