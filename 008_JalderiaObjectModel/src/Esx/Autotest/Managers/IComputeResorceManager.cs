/*
 * Declares the compute-resource part of IVmwareManager. It creates and removes datacenter resource
 * pools by inventory path or by object, and lists the compute resources, resource pools and hosts
 * of a server named by a string.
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
    /// Represents the compute resource manager.
    /// </summary>
    public interface IComputeResorceManager
    {

        IResourcePool CreateDcResourcePool(string newInventoryPath);

        void RemoveDcResourcePool(IResourcePool resourcePool);

        void RemoveDcResourcePool(string newInventoryPath);

        List<IComputeResource> ComputeResources(string targetServer);

        List<IResourcePool> ResoucePools(string targetServer);

        List<IHost> Hosts(string targetServer);


    }
}
