/*
 * Declares disk pool management: IDiskPoolAddon returns the IDiskPool, which also implements
 * IRemovableDiskAddon, so one object both lists candidate devices and tracks pool disks. A device
 * is named by its deviceId string until AddDisk returns a Disk; after that most calls take the
 * disk's Guid.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Common;
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.DataStorage.DiskPool
{
    public interface IDiskPool : IRemovableDiskAddon
    {
        Disk AddDisk(string deviceId);

        [AllowedRole(Permission.Read)]
        bool GetDisk(string deviceId, out Disk disk);
        
        [AllowedRole(Permission.Read)]
        bool GetDisk(Guid diskId, out Disk disk);

        bool RemoveDisk(Guid diskId);

        /// <summary>
        /// ConnectDisk hands back a TaskId, as RepairDisk and CheckDisk do, so completion is
        /// followed through that task rather than the return value.
        /// </summary>
        bool ConnectDisk(Guid diskId, out TaskId taskId);

        bool DisconnectDisk(Guid diskId, bool force);

        [AllowedRole(Permission.Read)]
        IEnumerable<Disk> EnumDisks();

        void ClearDisk(Guid diskId);

        TaskId RepairDisk(Guid diskId);

        TaskId CheckDisk(Guid diskId);

        void SetDiskReadonly(Guid diskId, bool readOnly);

        void SetActiveDisk(Guid diskId);

        void SetDiskLabel(Guid diskId, string label);

        [AllowedRole(Permission.Read)]
        bool GetActiveDisk(out Disk disk);

        [AllowedRole(Permission.Read)]
        void ForceUpdate(bool useRetry);
    }


    public interface IDiskPoolAddon : IJalderiaStorageAddon
    {
        [AllowedRole(Permission.Read)]
        IDiskPool GetDiskPool();
    }

    public interface IRemovableDiskAddon
    {
        [AllowedRole(Permission.Read)]
        IEnumerable<Disk> EnumDevices();

        /// <summary>
        /// IsValidDisk returns the reason a device is rejected as an out exception object next to
        /// the bool.
        /// </summary>
        [AllowedRole(Permission.Read)]
        bool IsValidDisk(string deviceId, out JalderiaException validationException);
    }
}
