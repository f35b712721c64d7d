/*
 * Declares the virtual machine part of IVmwareManager: listing, creating, cloning, finding,
 * destroying, powering on, shutting down, starting and renaming machines, and running commands in
 * them. Most operations come in two overloads. One takes IMachine, IDatacenter and similar
 * objects, and the other takes strings naming the target server, moref id or inventory path.
 */
using System.Xml.Serialization;


using System.Collections.Generic;

using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;


namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Represents the machineses manager.
    /// </summary>
    public interface IMachineManager
    {
        List<IMachine> GetAllMachines(string targetServer);

        IMachine CreateVirtualMachine(string vmName, IDatacenter dataCenter, IDatastore datastore, IResourcePool resourcePool, IFolder folder, IHost host);

        /// <summary>
        /// This overload adds memory in MB, CPU count and guest OS id, plus an UpdateTaskProgress
        /// callback; the overload above omits all four.
        /// </summary>
        IMachine CreateVirtualMachine(string vmName, IDatacenter dataCenter, IDatastore datastore, IResourcePool resourcePool, IFolder folder, IHost host,
                                      int memoryMB, int numCPUs, string guestOsId, UpdateTaskProgress UpdateProgress);


        /// <summary>
        /// String-based creation, where the datacenter, datastore folder, resource pool, folder and
        /// host are each passed as a string.
        /// </summary>
        IMachine CreateVirtualMachine(string vmName, string dataCenter, string datastoreFolder, string resourcePool, string folder, string host);

        IMachine CreateVirtualMachine(string vmName, string dataCenter, string datastoreFolder, string resourcePool, string folder, string host,
                                      int memoryMB, int numCPUs, string guestOsId, UpdateTaskProgress UpdateProgress);


        IMachine GetVirtualMachine(string hostInventoryPath, string MachineName);

        IMachine GetVirtualMachineByName(string targetServer, string machineName);

        /// <summary>
        /// creationParams is passed by ref, so any change the implementation makes to it is visible
        /// to the caller after the call.
        /// </summary>
        IMachine CloneVirtualMachineFromSnapshotOrNow(IDatacenter dataCenter, string snapshotName, 
            ref VirtualMachineCreationInfo creationParams, UpdateTaskProgress UpdateProgress);
        
        void DestroyVirtualMachine(string targetServer, IMachine machine);

        void DestroyVirtualMachine(IMachine machine, UpdateTaskProgress UpdateProgress);

        /// <summary>
        /// Addresses the machine by target server and moref id, and returns an int result.
        /// </summary>
        int RunCommandOnVm(string targetServer, string morId, string scriptText, string user, string password);

        VirtualMachineState GetVmState(string targetServer, string morId);

        /// <summary>
        /// The string-based clone overload returns a string rather than an IMachine.
        /// </summary>
        string CloneVirtualMachineFromSnapshotOrNow(string dataCenter, string snapshotName, 
            ref VirtualMachineCreationInfo creationParams, UpdateTaskProgress UpdateProgress);
        //
        // vm DataTransfer methods
        //
        void ShutdownGuestOs(IMachine machine);

        void ShutdownGuestOs(string targetServer, string vmMorefId);

        void PowerOnVirtualMachine(IMachine machine);

        void PowerOnVirtualMachine(string targetServer, string vmMorefId);

        void StartVirtualMachine(IMachine machine, string hostInventoryPath);
        
        void StartVirtualMachine(string vmMorefId, string hostInventoryPath);

        void RenameVirtualMachine(IMachine machine, string newVmName);

        void RenameVirtualMachine(string vmMorefId, string newVmName);
        
        
    }
}
