/*
 * Persists Account objects: load all of them or one by username, save a whole account, or update
 * its clean-up parameters on their own.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IAccountRepository
    {
        IList<Account> LoadAll();

        Account Load(string username);

        void Save(Account account);

        void UpdateCleanUpParameters(Account account);
    }
}
