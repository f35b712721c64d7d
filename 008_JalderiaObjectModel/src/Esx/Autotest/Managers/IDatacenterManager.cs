/*
 * Declares the datacenter part of IVmwareManager: creating and removing hosts by inventory path,
 * managing datacenter VM folders, and listing the datacenters of a server. RemoveHost reports its
 * outcome as a bool.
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
    /// Represents the datacenter manager.
    /// </summary>
    public interface IDatacenterManager
    {

        IHost CreateHost(string inventoryPath);

        bool RemoveHost(IHost host);

        IFolder CreateDcVmFolder(string newInventoryPath);

        IFolder GetDcVmFolder(string newInventoryPath);

        void RemoveDcVmFolder(IFolder folder);

        void RemoveDcVmFolder(string newInventoryPath);

        List<IDatacenter> Datacenters(string targetServer);
        
    }
}
