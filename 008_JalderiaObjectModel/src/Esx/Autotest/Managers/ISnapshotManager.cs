/*
 * Declares the snapshot operations of IVmwareManager: create, remove, search, check, revert,
 * rename and read the maximum snapshot count. Most operations have one overload taking IMachine or
 * ISnapshot and another taking string moref ids or snapshot ids.
 */
using System.Xml.Serialization;



using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;

namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Represents the snapshot manager.
    /// </summary>
    public interface ISnapshotManager
    {
        ISnapshot CreateSnapshot(IMachine machine, string snapshotName, string description);

        ISnapshot CreateSnapshot(string vmMorefId, string snapshotName, string description);

        void RemoveSnapshot(ISnapshot snapshot);

        void RemoveSnapshot(string snapshotId);

        void RemoveAllSnapshots(IMachine machine);

        void RemoveAllSnapshots(string vmMorefId);

        /// <summary>
        /// Searches the given snapshot array for the given snapshot; the next overload matches by
        /// name and description instead.
        /// </summary>
        ISnapshot FindSnapshotInTree(ISnapshot[] snapshotTree, ISnapshot snapshot);

        ISnapshot FindSnapshotInTree(ISnapshot[] snapshotTree, string snapshotName, string description);



        /// <summary>
        /// Takes both a snapshot name and a snapshot id, as IMachine.SnapshotExists does.
        /// </summary>
        bool SnapshotExists(IMachine machine, string snapshotName,string snapshotId);

        ISnapshot[] FindSnapshotsByName(IMachine machine, string snapshotName);

        ISnapshot[] FindSnapshotsByNameAndDescription(IMachine machine, string snapshotName, string snapshotDescription);

        bool IsCurrentSnapshot(IMachine machine, ISnapshot snapshot);

        bool IsCurrentSnapshot(string vmMorefId, string snapshotId);


        bool VmHasSnaphots(IMachine machine);

        bool VmHasSnaphots(string vmMorefId);

        void RevertToCurrentSnapshot(IMachine machine);

        void RevertToCurrentSnapshot(string vmMorefId);

        void RevertToSnapshot(IMachine machine, ISnapshot snapshot);

        /// <summary>
        /// This string overload also takes the target server, which the other string overloads here
        /// do not.
        /// </summary>
        void RevertToSnapshot(string targetSrver, string vmMorefId, string snapshotId);

        void RenameSnaphot(ISnapshot snapshot, string snapshotName, string description);

        void RenameSnaphot(string snapshotId, string snapshotName, string description);

        int GetMaxSnapshotCount(IMachine machine);

        int GetMaxSnapshotCount(string vmMorefId);
    }
}
