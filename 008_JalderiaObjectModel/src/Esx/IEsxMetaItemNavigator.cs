/*
 * Extends the meta item navigator with a call returning an inventory tree for a named server.
 */
using Jalderia.Common;
using Jalderia.Common.Security;
using Jalderia.Base;

namespace Jalderia.ObjectModel.Esx
{
    [RemotingShareInterface]
    public interface IEsxMetaItemNavigator : IJalderiaMetaItemNavigator
    {
        [AllowedRole(Permission.Read)] IEsxInventoryTree GetInventoryTree(string vSphereServer);
    }
}
