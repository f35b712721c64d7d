/*
 * Gives autotest objects a read-tagged Name property with only a getter.
 */
using Jalderia.Common.Security;

namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public interface IBaseObject
    {
        string Name { [AllowedRole(Permission.Read)] get; }
    }
}
