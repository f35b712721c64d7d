/*
 * Returns virtual proxy details through an out parameter alongside a bool result.
 */
using Jalderia.Common;
using Jalderia.ObjectModel.Esx.Agent;

namespace Jalderia.ObjectModel.Esx
{
    [RemotingShareInterface]
    public interface IEsxEnvironment
    {
        bool GetVirtualMachineInfo(out VirtualProxyInfo virtualProxyInfo);
    }
}
