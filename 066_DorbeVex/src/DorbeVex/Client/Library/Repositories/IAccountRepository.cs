/*
 * Persistence for Account: load all, load one by username, and save.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using DorbeVex.Client.Library.Core.User;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.AccountManagement.User;

    public interface IAccountRepository
    {
        IList<Account> LoadAll();
        Account Load( string username );
        void Save( Account account );
    }
}
