/*
 * Purges old versions in replicate folders by passing the units that exist and can be opened to
 * ImageStreamPurgeOldVersions. Progress and failures are reported on the event bus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Events.EventBus;
using VALSAFEN.Client.Core.Events.Notifications;
using VALSAFEN.Client.Core.Properties;
using VALSAFEN.Client.Core.Tools;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Engines.Backup.ImagestreamPolicy
{
    public class ImageStreamReplicatePolicy
    {
        static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        public void Apply(IBackupSession session, IEventBus bus, IProtectRepository protectRepository, IEnumerable<DataUnit> backupsetList)
        {
            int purgedItemCount = 0;

            try
            {
                // Units that are missing or cannot be opened are dropped. When none remain, no
                // message is raised and nothing is purged.
                var itemsToPurge = backupsetList.Where(u => u.Exists() && u.CanOpen()).ToArray();
                if (itemsToPurge.Length != 0)
                {
                    bus.Event<Info>()
                        .Raise(Resources.ImageStreamReplicatePolicy_Apply_Purging_old_versions_EventMsg);

                    // The count is set before purging so the error message reports how many units
                    // were being purged. A failure while filtering leaves it at 0. Exceptions
                    // become a logged warning and are not rethrown.
                    purgedItemCount = itemsToPurge.Length;
                    var purge = new ImageStreamPurgeOldVersions(session);
                    purge.For(itemsToPurge, protectRepository);
                }
            }
            catch (Exception ex)
            {
                var errMsg = string.Format(Resources.ImageStreamReplicatePolicy_Apply_Couldn_t_purge_old_versions_for__0__file_s__or_folder_s__1_EventMsg, purgedItemCount, ex.Message);
                Log.Error(ex, errMsg);
                bus.Event<Warn>()
                    .Raise(errMsg);
            }
        }
    }
}
