/*
 * Declares datacenter VM folder operations: create, look up, and remove by folder object or by
 * inventory path. IHost and IDatacenterManager declare the same four signatures.
 */
using System.Xml.Serialization;



using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Common;


namespace Jalderia.ObjectModel.Esx.Autotest.Managers
{
    /// <summary>
    /// Represents the Inventory manager.
    /// </summary>
    public interface IInventoryManager
    {
        IFolder CreateDcVmFolder(string newInventoryPath);

        IFolder GetDcVmFolder(string newInventoryPath);

        void RemoveDcVmFolder(IFolder folder);

        void RemoveDcVmFolder(string newInventoryPath);
    }
}
