using System.ComponentModel;

namespace Jalderia.Common.Security
{
    /// <summary>
    /// Type converter named on Permission.
    /// </summary>
    public class PermissionConverter : EnumConverter
    {
        public PermissionConverter()
            : base(typeof(Permission))
        {
        }
    }
}
