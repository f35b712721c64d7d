/*
 * Pairs a PolicyInfo with an Account and returns data units for them. Custom folders can be
 * queried apart from the full unit list.
 */
using System.Collections.Generic;
using VALSAFEN.Client.Core.AccountManagement.User;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Contracts.Pelnotia.Policy;

namespace VALSAFEN.Client.Core.DB.Repositories
{
    public interface IBackupPolicyRepository
    {
        PolicyInfo Policy { get; }

        Account Account { get; }

        IReadOnlyCollection<DataUnit> GetCustomFolders();

        IReadOnlyCollection<DataUnit> LoadUnits();
    }
}
