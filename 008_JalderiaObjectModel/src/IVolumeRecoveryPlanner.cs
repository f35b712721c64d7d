/*
 * Plans volume recovery: EnumSourceDisks lists disks of a recovery point, and
 * CalculateRecoverySchemes computes schemes from destination disks, selected volumes, that point
 * and flags.
 */
using System.Collections.Generic;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base;
using Jalderia.ObjectModel.Physical;
using Jalderia.ObjectModel.Physical.Recovery;

namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface IVolumeRecoveryPlanner
    {
        [AllowedRole(Permission.Write)]
        IEnumerable<RecoveryScheme> CalculateRecoverySchemes(
                IEnumerable<BaseDiskInfo> destinationDisks, IEnumerable<MetaItemSelection> volumeSelection,
                RecoveryPoint recoveryPoint, RecoveryFlags flags);

        [AllowedRole(Permission.Write)]
        IEnumerable<BaseDiskInfo> EnumSourceDisks(RecoveryPoint recoveryPoint);
        
        
    }
}
