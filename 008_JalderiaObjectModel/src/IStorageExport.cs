/*
 * Declares remote export of a backup session named by storage, catalog and session ids. Each of
 * the three calls returns a Task and takes a passphrase and policy name; they differ in target:
 * storage parameters, disk containers in a folder, or a VM template in a folder for a given
 * hypervisor type.
 */
using System;
using Jalderia.Base;
using Jalderia.Base.VirtualDisk;
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.ObjectModel.DataStorage;

namespace Jalderia.ObjectModel
{
    [RemotingShareInterface]
    public interface IStorageExport
    {
        #region StorageExportAddon methods copy

        [AllowedRole(Permission.Write)] 
        Task ExportSession(Guid exportedStorage, Guid exportedCatalog, Guid exportedSession,
                           StorageParams exportStorageParameters, String passphrase, string policyName);
        /// <summary>
        /// ExportSessionDiskContainers and ExportSessionAsVmTemplate carry no AllowedRole tag,
        /// while ExportSession is tagged for write permission.
        /// </summary>
        Task ExportSessionDiskContainers(Guid exportedStorage, Guid exportedCatalog, Guid exportedSession,
            string exportFolderPath, Base.VirtualDisk.VirtualDiskParams exportVirtualDiskParameters, String passphrase, string policyName);


        /// <summary>
        /// Create VMware vmdk and  VMware\MicrosoftHyper-v vmx vm templates from backup session
        /// </summary>
        /// <param name="exportedStorage"></param>
        /// <param name="exportedCatalog"></param>
        /// <param name="exportedSession"></param>
        /// <param name="exportFolderPath"></param>
        /// <param name="exportHyperVisorType"></param>
        /// <param name="passphrase"></param>
        /// <param name="policyName"></param>    
        Task ExportSessionAsVmTemplate(Guid exportedStorage, Guid exportedCatalog, Guid exportedSession, 
            String exportFolderPath, HypervisorType exportHyperVisorType,
            String passphrase, string policyName);

        #endregion
    }

}
