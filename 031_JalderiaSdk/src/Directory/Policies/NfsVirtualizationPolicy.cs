/*
 * Base for internal virtualization policies that always pass the NFS component flag along with the
 * given command.
 */
using Jalderia.Common;
using Jalderia.Sdk.Messaging;

namespace Jalderia.Sdk.Directory.Policies
{
    internal abstract class NfsVirtualizationPolicy : VirtualizationPolicy
    {
        internal NfsVirtualizationPolicy(Infrastructure infrastructure, VirtualizationCommands command)
            : base(infrastructure, JalderiaComponentFlag.NFS, command)
        {
        }
    }
}
