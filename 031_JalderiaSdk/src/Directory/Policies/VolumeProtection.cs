/*
 * Groups the volume-protection settings of a PhysicalBackupPolicy into one object. It holds no
 * state of its own: each property reads and writes directly on the policy given at construction.
 * Changes therefore go straight to that policy, and two instances over the same policy always show
 * the same values.
 */
using System.Collections.Generic;
using Jalderia.Base;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class VolumeProtection
	{
		private readonly PhysicalBackupPolicy backupPolicy;

		/// <summary>
		/// Only this assembly can create an instance. backupPolicy is not checked for null, so a
		/// null policy makes every later property access throw NullReferenceException.
		/// </summary>
		internal VolumeProtection(PhysicalBackupPolicy backupPolicy)
		{
			this.backupPolicy = backupPolicy;
		}

		public bool EnableCdp
		{
			get { return backupPolicy.EnableCdp; }
			set { backupPolicy.EnableCdp = value; }
		}

		public bool ExcludeMsr
		{
			get { return backupPolicy.ExcludeMsr; }
			set { backupPolicy.ExcludeMsr = value; }
		}

		public IEnumerable<MetaItemSelection<FileMetaItemFields>> FileExclusion
		{
			get { return backupPolicy.FileExclusion; }
			set { backupPolicy.FileExclusion = value; }
		}

		public IEnumerable<FileGroup> FileGroupExclusion
		{
			get { return backupPolicy.FileGroupExclusion; }
			set { backupPolicy.FileGroupExclusion = value; }
		}

		/// <summary>
		/// Selection maps to the policy's VolumeSelection; only the name differs.
		/// </summary>
		public IEnumerable<MetaItemSelection<VolumeMetaItemFields>> Selection
		{
			get { return backupPolicy.VolumeSelection; }
			set { backupPolicy.VolumeSelection = value; }
		}

		public IEnumerable<string> VssWriterExclusion
		{
			get { return backupPolicy.VssWriterExclusion; }
			set { backupPolicy.VssWriterExclusion = value; }
		}

		public IEnumerable<MetaItemSelection<FileMetaItemFields>> SmartIncrementFiles
		{
			get { return backupPolicy.SmartIncrementFiles; }
			set { backupPolicy.SmartIncrementFiles = value; }
		}

		public bool SmartIncrementVss
		{
			get { return backupPolicy.SmartIncrementVss; }
			set { backupPolicy.SmartIncrementVss = value; }
		}

		public bool SmartIncrementAll
		{
			get { return backupPolicy.SmartIncrementAll; }
			set { backupPolicy.SmartIncrementAll = value; }
		}

		public MetaItemSelection<JalderiaMetaItemSearchFieldId> CftFilesMasks
		{
			get { return backupPolicy.CftFilesMasks; }
			set { backupPolicy.CftFilesMasks = value; }
		}
	}
}
