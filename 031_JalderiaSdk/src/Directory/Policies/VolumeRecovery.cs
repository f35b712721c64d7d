/*
 * Exposes the volume-related recovery options of a PhysicalRecoveryPolicy as a separate object
 * with no state of its own. Every getter and setter forwards to the policy passed to the internal
 * constructor, so changes go directly to that policy.
 */
using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class VolumeRecovery
	{
		private readonly PhysicalRecoveryPolicy recoveryPolicy;

		internal VolumeRecovery(PhysicalRecoveryPolicy recoveryPolicy)
		{
			this.recoveryPolicy = recoveryPolicy;
		}

		public bool AllowChangeLayout
		{
			get { return recoveryPolicy.AllowChangeLayout; }
			set { recoveryPolicy.AllowChangeLayout = value; }
		}

		public bool PreserveSpaceUnallocated
		{
			get { return recoveryPolicy.PreserveSpaceUnallocated; }
			set { recoveryPolicy.PreserveSpaceUnallocated = value; }
		}

		public bool ProportionalResizeProhibited
		{
			get { return recoveryPolicy.ProportionalResizeProhibited; }
			set { recoveryPolicy.ProportionalResizeProhibited = value; }
		}

		/// <summary>
		/// Selection is the policy's VolumeSelection under a shorter name.
		/// </summary>
		public IEnumerable<MetaItemSelection<VolumeMetaItemFields>> Selection
		{
			get { return recoveryPolicy.VolumeSelection; }
			set { recoveryPolicy.VolumeSelection = value; }
		}

		public bool UseNewRecovery
		{
			get { return recoveryPolicy.UseNewRecovery; }
			set { recoveryPolicy.UseNewRecovery = value; }
		}
	}
}
