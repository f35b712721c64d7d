/*
 * Holds the settings for volume backup emulation (storage and catalog ids, a config file path and
 * a maximum increment count) and converts them to and from a JalderiaVolumeBackupEmulationParam
 * rule. Every property uses one lock object, and every setter marks the object dirty.
 */
using System;
using Jalderia.Common;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class VolumeBackupEmulation
	{
		private readonly object latch = new object();
		private Guid storageId;
		private Guid catalogId;
		private string configFilePath;
		private uint maxIncrementCount;
		private bool isDirty;

		public Guid StorageId
		{
			get { lock (latch) return storageId; }
			set
			{
				lock (latch)
				{
					storageId = value;
					IsDirty = true;
				}
			}
		}

		public Guid CatalogId
		{
			get { lock (latch) return catalogId; }
			set
			{
				lock (latch)
				{
					catalogId = value;
					IsDirty = true;
				}
			}
		}

		public string ConfigFilePath
		{
			get { lock (latch) return configFilePath; }
			set
			{
				lock (latch)
				{
					configFilePath = value;
					IsDirty = true;
				}
			}
		}

		public uint MaxIncrementCount
		{
			get { lock (latch) return maxIncrementCount; }
			set
			{
				lock (latch)
				{
					maxIncrementCount = value;
					IsDirty = true;
				}
			}
		}

		public bool IsDirty
		{
			get { lock (latch) return isDirty; }
			// Monitor locks are re-entrant, so setters can set this while they already hold the
			// same latch.
			private set { lock (latch) isDirty = value; }
		}

		internal static VolumeBackupEmulation FromJalderiaVolumeBackupEmulation(JalderiaVolumeBackupEmulationParam jalderiaRule)
		{
			// IsDirty is assigned last in the initializer, so the flag ends up false after the
			// four setters above have set it to true.
			return new VolumeBackupEmulation
			{
				StorageId = jalderiaRule.StorageId,
				CatalogId = jalderiaRule.CatalogId,
				ConfigFilePath = jalderiaRule.ConfigFilePath,
				MaxIncrementCount = jalderiaRule.MaxIncrementCount,
				IsDirty = false
			};
		}

		internal JalderiaVolumeBackupEmulationParam ToJalderiaTaskEmulationRule()
		{
			// Checks run before the rule is built: an empty storage Guid, or a null or empty path,
			// throws NotSupportedException, while an empty CatalogId and a zero MaxIncrementCount
			// are accepted.
			if (StorageId == Guid.Empty) throw new NotSupportedException("Cannot create policy with empty storage guid");
			if (string.IsNullOrEmpty(ConfigFilePath)) throw new NotSupportedException("Cannot create policy with empty config file path");
			return new JalderiaVolumeBackupEmulationParam
				{
					StorageId = StorageId,
					CatalogId = CatalogId,
					ConfigFilePath = ConfigFilePath,
					MaxIncrementCount = MaxIncrementCount
				};
		}
	}
}
