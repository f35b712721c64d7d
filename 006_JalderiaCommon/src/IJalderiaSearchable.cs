/*
 * Remotely shared entry point that lists supported search types and returns the search field
 * manager for a given manager type.
 */
using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaSearchable
    {
        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaSearchType> EnumSearchTypes();

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaSearchFieldManager GetSearchFieldManager(JalderiaSearchFieldManagerType type);
    }
}
