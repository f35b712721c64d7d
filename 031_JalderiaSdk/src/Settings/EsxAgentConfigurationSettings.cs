/*
 * Exposes the ESX agent configuration policy's snapshot attempt count. The constructor takes the
 * first policy of that type from the infrastructure, and throws after tracing an error if there is
 * none. Setting the property writes the value and then calls Update, and Refresh passes through to
 * the policy.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Directory.Policies;

namespace Jalderia.Sdk.Settings
{
    public class EsxAgentConfigurationSettings : InfrastructureObject
    {
        private readonly EsxAgentConfigurationPolicy policy;

        internal EsxAgentConfigurationSettings(
            Infrastructure infrastructure)
            : base(infrastructure)
        {
            this.policy = this.Infrastructure.Policies
                .OfType<EsxAgentConfigurationPolicy>()
                .FirstOrDefault();
            if (this.policy != null)
                return;

            var errorMessage = string.Format(
                "cannot find policy with type '{0}'",
                JalderiaPolicyType.EsxAgentConfiguration);
            Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, errorMessage);
            throw new ApplicationException(errorMessage);
        }

        public int CreateSnapshotAttempts
        {
            get { return policy.CreateSnapshotAttempts; }

            set
            {
                // The value is assigned before Update, so the policy's Update sees the new count.
                policy.CreateSnapshotAttempts = value;
                policy.Update();
            }
        }

        // inherited
        public override void Refresh()
        {
            this.policy.Refresh();
        }
    }
}
