/*
 * Lists physical disks as JalderiaPhysicalDiskInfo records through a single ReadOnly call.
 */
using System.Collections.Generic;
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    [RemotingShareInterface]
    public interface IJalderiaDiskStreamManager
    {
        [AllowedRole(Permission.ReadOnly)]
        List<JalderiaPhysicalDiskInfo> EnumPhysicalDisks();
    }
}
