/*
 * Declares the virtual machine object used by the autotest layer: its snapshots, path and power
 * state, plus power, rename, destroy, guest command and snapshot operations. VirtualMachineState
 * lists the three power states that the State property can report.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;
using Jalderia.Base;
using Jalderia.Common;


using Jalderia.ObjectModel.Esx.Autotest.Managers;




namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public enum VirtualMachineState
    {
        PoweredOff,
        PoweredOn,
        Suspended
    }


    public interface IMachine : IBaseObject
    {

        #region Properties

        /// <summary>
        /// Gets all snapshots taken for this vm.
        /// </summary>
        IEnumerable<ISnapshot> Snapshots { get; }


        string Path { get; }


        VirtualMachineState State { get; }

        #endregion

        #region Methods
        //
        //  vm dataTransfer methods
        // 

        void ShutdownGuestOs();


        void PowerOnVirtualMachine();


        void StartVirtualMachine(string hostInventoryPath);


        void RenameVirtualMachine(string newVmName);

        /// <summary>
        /// Takes an UpdateTaskProgress callback for reporting progress while the machine is
        /// destroyed.
        /// </summary>
        void Destroy(UpdateTaskProgress updateTaskProgress);

        /// <summary>
        /// Runs the script text using the given user name and password, and returns an int result.
        /// </summary>
        int RunCommandOnVm(string scriptText, string user, string password);

        //
        // vm snapshot methods
        //

        ISnapshot CreateSnapshot(string snapshotName, string description);


        void RemoveSnapshot(ISnapshot snapshot);


        /// <summary>
        /// The target machine is passed as an argument here, even though this is a member of a
        /// machine.
        /// </summary>
        void RemoveAllSnapshots(IMachine machine);


        /// <summary>
        /// Matches on both a snapshot name and a snapshot id, each passed as a string.
        /// </summary>
        bool SnapshotExists(string snapshotName, string snapshotId);

        ISnapshot[] FindSnapshotsByName(IMachine machine, string snapshotName);

        ISnapshot[] FindSnapshotsByNameAndDescription(IMachine machine, string snapshotName, string snapshotDescription); 

        bool IsCurrentSnapshot(ISnapshot snapshot);


        bool VmHasSnaphots();

        void RevertToCurrentSnapshot();

        /// <summary>
        /// One overload selects the snapshot by name and the next one by snapshot object.
        /// </summary>
        void RevertToSnapshot(string snapName);

        void RevertToSnapshot(ISnapshot snapshot);

        void RenameSnaphot(ISnapshot snapshot, string snapshotName, string description);

        int GetMaxSnapshotCount();


        #endregion Methods
    }
}
