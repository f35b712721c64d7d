/*
 * Base for ESX virtualization policies: it pins the component to the ESX flag and passes the
 * caller's command up to VirtualizationPolicy.
 */
using Jalderia.Common;
using Jalderia.Sdk.Messaging;
using Jalderia.Sdk.Directory.Policies;

namespace Jalderia.Sdk.Directory.Policies {
    internal abstract class EsxVirtualizationPolicy : VirtualizationPolicy {
        internal EsxVirtualizationPolicy(
            Infrastructure infrastructure,
            VirtualizationCommands command):
            base(
                infrastructure,
                JalderiaComponentFlag.ESX,
                command)
        {
        }
    }
}
