/*
 * Declares a host object that can remove itself, reporting the outcome as a bool. It can also
 * create, look up or remove datacenter VM folders and resource pools, either by inventory path or
 * by object.
 */
using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Managers;


namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public interface IHost : IBaseObject
    {
        bool Remove();

        IFolder CreateDcVmFolder(string newInventoryPath);

        IFolder GetDcVmFolder(string newInventoryPath);

        void RemoveDcVmFolder(IFolder folder);

        void RemoveDcVmFolder(string newInventoryPath);

        IResourcePool CreateDcResourcePool(string newInventoryPath);

        void RemoveDcResourcePool(IResourcePool resourcePool);

        void RemoveDcResourcePool(string newInventoryPath);
    }
}
