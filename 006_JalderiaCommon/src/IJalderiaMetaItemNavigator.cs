/*
 * Browses meta items by a path of name segments, either returning all of them or narrowing to
 * chosen field ids with a SearchFilter and sort orders. It also looks up a single item through an
 * out parameter.
 */
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaMetaItemNavigator
    {
        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaMetaItemInfo> EnumMetaItems(string[] path);

        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaMetaItemInfo> EnumMetaItems(string[] path,
            long[] fieldIds, SearchFilter filter, JalderiaSearchOrder[] orders);
        
        [AllowedRole(Permission.ReadOnly)]
        bool GetMetaItem(string[] path, out JalderiaMetaItemInfo item);
    }
}
