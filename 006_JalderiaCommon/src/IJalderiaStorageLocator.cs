/*
 * Declares a search for storage locations under a path, optionally recursive, with extra
 * properties and credentials that may be null.
 */
using Jalderia.Common.Security;
using System.Collections;
using System.Collections.Generic;

namespace Jalderia.Common
{
    public interface IJalderiaStorageLocator
    {
        [AllowedRole(Permission.ReadOnly)]
        IEnumerable<StorageLocation> FindStorages(
            string path,
            bool recursive,
            Hashtable properties,
            JalderiaCredential? credentials);
    }  
}
