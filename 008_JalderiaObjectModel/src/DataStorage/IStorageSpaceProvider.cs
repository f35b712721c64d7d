/*
 * Exposes one read-tagged query returning storage space information.
 */
using Jalderia.Common.Security;


namespace Jalderia.ObjectModel.DataStorage
{
    public interface IStorageSpaceProvider
    {
        [AllowedRole(Permission.Read)] StorageSpaceInfo GetStorageSpaceInfo();
    }
}
