/*
 * Returns partition alignment records for a path given as name segments, through one ReadOnly
 * call.
 */
using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaPartitionAlignment
    {
        [AllowedRole(Permission.ReadOnly)]
        IList<JalderiaPartitionAlignmentInfo> GetPartitionAlignment(string[] path);
    }
}
