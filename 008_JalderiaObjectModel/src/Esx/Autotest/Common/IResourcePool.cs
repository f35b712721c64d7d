/*
 * Declares a resource pool object which, beyond the base object members, only declares removing
 * itself.
 */
using System.Xml.Serialization;



using System.Diagnostics.CodeAnalysis;
using Jalderia.Common;
using Jalderia.Base;

using Jalderia.ObjectModel.Esx.Autotest.Managers;


namespace Jalderia.ObjectModel.Esx.Autotest.Common
{
    public interface IResourcePool : IBaseObject
    {
        void Remove();
    }
}
