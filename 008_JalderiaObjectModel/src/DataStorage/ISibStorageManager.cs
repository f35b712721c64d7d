/*
 * Returns the ISibStorage object for one session within a catalog, tagged for read permission.
 */
using System;

using Jalderia.ObjectModel.SibStorage;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.DataStorage
{
    public interface ISibStorageManager
    {
        [AllowedRole(Permission.Read)]
        ISibStorage GetSibStorage(Guid catalogId, Guid sessionId);
    }
}
