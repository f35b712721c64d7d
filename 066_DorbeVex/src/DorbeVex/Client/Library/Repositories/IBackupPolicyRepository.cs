/*
 * Read-only access to a backup policy: its PolicyInfo and Account, plus loaders for its custom
 * folders and its data units as read-only collections.
 */
namespace DorbeVex.Client.Library.Repositories
{
    using VALSAFEN.Client.Core.Domain;
    using VALSAFEN.Client.Core.Engines.Domain;
    using VALSAFEN.Contracts.Pelnotia.Policy;
    using DorbeVex.Client.Library.Core.User;
    using System.Collections.Generic;
    using VALSAFEN.Client.Core.AccountManagement.User;

    public interface IBackupPolicyRepository
    {
        PolicyInfo Policy { get; }
        Account Account { get; }
        IReadOnlyCollection<DataUnit> GetCustomFolders();
        IReadOnlyCollection<DataUnit> LoadUnits();
    }
}
