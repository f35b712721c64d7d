using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Roles
{
    /// <summary>
    /// Role that marks a computer as a web service node.
    /// </summary>
    public class WebServiceRole : ComputerRole
    {
        /// <summary>
        ///  Construct role instance with required parameters.
        /// </summary>
        public WebServiceRole()
            :base(ComputerRoleId.CL_Cr_WebService)
        {
        }
    }
}
