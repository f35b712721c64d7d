/*
 * Adds a call that returns the folder tree below a path, optionally recursive, as an out root
 * node.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaLocationAddressBuilderEx : IJalderiaLocationAddressBuilder
    {
        [AllowedRole(Permission.ReadOnly)]
        void EnumFolderHierarchy(string[] path, bool recursive, out JalderiaLocationNodeItemInfo rootNodeItem);
    }
}
