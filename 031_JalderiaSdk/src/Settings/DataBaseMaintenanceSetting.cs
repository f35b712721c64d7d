/*
 * Wraps the database maintenance policy for one component and exposes its retention and lifetime
 * spans. The constructor finds the policy in the infrastructure's policy list by component id.
 * Each setter writes one value to the policy and then calls Update, so every assignment is saved
 * on its own. Refresh passes straight through to the policy's Refresh.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Jalderia.Base.Tracing;
using Jalderia.Common;
using Jalderia.Sdk.Directory.Policies;

namespace Jalderia.Sdk.Settings
{
	public class DataBaseMaintenanceSetting : InfrastructureObject
	{
		private readonly DataBaseMaintenancePolicy policy;

		internal DataBaseMaintenanceSetting(
			Infrastructure infrastructure   
			, JalderiaComponentFlag componentId)
			: base(infrastructure)
		{
			this.policy = this.Infrastructure.Policies
				.OfType<DataBaseMaintenancePolicy>()
				.FirstOrDefault(p => p.ComponentId.Equals(componentId));
			if (this.policy != null)
				return;

			var errorMessage = string.Format(
				"cannot find policy with type '{0}' for component '{1}'",
				JalderiaPolicyType.DataBaseMaintenance,
				componentId);
			Infrastructure.TraceSource.TraceMessage(TraceEventType.Error, errorMessage);
			// Throwing here means no instance can exist without a policy, which every property
			// below relies on.
			throw new ApplicationException(errorMessage);
		}

		public TimeSpan RetentionInterval
		{
			get { return policy.RetentionInterval; }

			set
			{
			    policy.RetentionInterval = value;
				policy.Update();
			}
		}

		public TimeSpan MaxTaskLifetime
		{
			get { return policy.MaxTaskLifetime; }

			set
			{
				policy.MaxTaskLifetime = value;
				policy.Update();
			}
		}

		public TimeSpan MaxTaskArchiveLifetime
		{
			get { return policy.MaxTaskArchiveLifetime; }

			set
			{
				policy.MaxTaskArchiveLifetime = value;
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
