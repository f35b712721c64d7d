using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Roles
{
    /// <summary>
    /// Role that marks a computer as a storage node.
    /// </summary>
    public sealed class SibStorageRole : ComputerRole
    {
        /// <summary>
        ///  Construct role instance with required parameters.
        /// </summary>
        public SibStorageRole()
            :base(ComputerRoleId.CL_Cr_SibStorage)
        {
        }
    }
}
