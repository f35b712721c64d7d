/*
 * Extends IJalderiaMetaItemNavigator with one paged, filtered and ordered enumeration of meta
 * items under a path. Out parameters return the total count and whether a limit was exceeded.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;

using Jalderia.Common;
using Jalderia.Base;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.GranularRecovery
{
    [RemotingShareInterface]
    public interface ITraversalMetaItemNavigator : IJalderiaMetaItemNavigator
    {
        [AllowedRole(Permission.AgentMain)]        
        IList<JalderiaMetaItemInfo> EnumMetaItems(string[] path, long[] fieldIds, SearchFilter filter, JalderiaSearchOrder[] orders, bool traversal, long pageIndex, long pageSize, int timeout, out long totalCount, out bool limitExceeded);
    }
}
