using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Roles
{
    /// <summary>
    /// Role that marks a computer as an appliance node.
    /// </summary>
    public class ApplianceRole : ComputerRole
    {
        /// <summary>
        ///  Construct role instance with required parameters.
        /// </summary>
        public ApplianceRole()
            :base(ComputerRoleId.CL_Cr_AIR560_Appliance)
        {
        }
    }
}
