/*
 * Defines the ESX stop-test-failover policy, an EsxVirtualizationPolicy that fixes the command to
 * StopTestFailover and registers its type for raised-property handling, adding no settings of its
 * own.
 */
using Jalderia.Sdk.Messaging;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies {
    internal sealed class EsxStopTestFailoverPolicy : EsxVirtualizationPolicy {
        static EsxStopTestFailoverPolicy() {
            InfrastructureObservableObject.AddRaisedProperties(typeof(EsxStopTestFailoverPolicy));
        }

        public EsxStopTestFailoverPolicy(Infrastructure infrastructure)
            :
            base(
                infrastructure,
                VirtualizationCommands.StopTestFailover)
        {
        }
    }
}
