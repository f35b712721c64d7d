/*
 * Adds, on top of IJalderiaLocationAddressBuilderEx, getters for child
 * IJalderiaLocationAddressBuilder instances. VM folder and host builders are scoped by a
 * datacenter path, resource pool and datastore builders by a host address, and network builders by
 * a container path.
 */
using Jalderia.Common.Security;

namespace Jalderia.Common
{
    public interface IJalderiaEsxLocationAddressBuilder : IJalderiaLocationAddressBuilderEx
    {
        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetVmFolderAddressBuilder(string[] datacenterPath);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetHostAddressBuilder(string[] datacenterPath);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetResourcePoolAddressBuilder(string hostAddress);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetDatastoreAddressBuilder(string hostAddress);

        [AllowedRole(Permission.ReadOnly)]
        IJalderiaLocationAddressBuilder GetNetworkAddressBuilder(string[] containerPath);
    }
}
