/*
 * Holds the settings of one ESX virtual machine protection rule and converts them to and from the
 * Jalderia.Common.EsxVmProtectionRule form. Every property reads and writes its field under one
 * shared lock. Every public setter also raises IsDirty, so a caller can tell whether anything
 * changed since the object was built. FromEsxVmProtectionRule fills the properties from a rule and
 * then clears the flag, and ToEsxVmProtectionRule reads them back out. CommonToBase and
 * BaseToCommon turn the VM selection between its generic and non-generic forms.
 */
using System;
using Jalderia.ObjectModel;

namespace Jalderia.Sdk.Directory.Policies
{
	public sealed class EsxVmProtection
	{
		/// <summary>
		/// Guards every field; each setter sets IsDirty while already holding this lock, which
		/// works because C# locks are re-entrant on the same thread.
		/// </summary>
		private readonly Object latch = new Object();
		private bool isDirty;
		private Jalderia.Common.BackupMethod backupMethod;
		private Jalderia.Common.CbtBitmapMode cbtBitmapMode;
		/// <summary>
		/// The getter hands out the stored array itself, so changing its elements does not raise
		/// IsDirty; only assigning a new array does.
		/// </summary>
		private string[] itemPath;
		private string postSnapshotScript;
		private string preSnapshotScript;
		private MetaItemSelection<Jalderia.Base.VSphereMetaItemFields> selection;
		private bool disableQuiescing;

		public Jalderia.Common.BackupMethod BackupMethod
		{
			get
			{
				lock (latch)
				{
					return backupMethod;
				}
			}
			set
			{
				lock (latch)
				{
					backupMethod = value;
					IsDirty = true;
				}
			}
		}

		public Jalderia.Common.CbtBitmapMode CbtBitmapMode
		{
			get
			{
				lock (latch)
				{
					return cbtBitmapMode;
				}
			}
			set
			{
				lock (latch)
				{
					cbtBitmapMode = value;
					IsDirty = true;
				}
			}
		}

		public string[] ItemPath
		{
			get
			{
				lock (latch)
				{
					return itemPath;
				}
			}
			set
			{
				lock (latch)
				{
					itemPath = value;
					IsDirty = true;
				}
			}
		}

		public string PostSnapshotScript
		{
			get
			{
				lock (latch)
				{
					return postSnapshotScript;
				}
			}
			set
			{
				lock (latch)
				{
					postSnapshotScript = value;
					IsDirty = true;
				}
			}
		}

		public string PreSnapshotScript
		{
			get
			{
				lock (latch)
				{
					return preSnapshotScript;
				}
			}
			set
			{
				lock (latch)
				{
					preSnapshotScript = value;
					IsDirty = true;
				}
			}
		}

		public MetaItemSelection<Jalderia.Base.VSphereMetaItemFields> Selection
		{
			get
			{
				lock (latch)
				{
					return selection;
				}
			}
			set
			{
				lock (latch)
				{
					selection = value;
					IsDirty = true;
				}
			}
		}

		public bool DisableQuiescing
		{
			get
			{
				lock (latch)
				{
					return disableQuiescing;
				}
			}
			set
			{
				lock (latch)
				{
					disableQuiescing = value;
					IsDirty = true;
				}
			}
		}

		public bool IsDirty
		{
			get
			{
				lock (latch)
				{
					return isDirty;
				}
			}
			private set
			{
				lock (latch)
				{
					isDirty = value;
				}
			}
		}

		internal static EsxVmProtection FromEsxVmProtectionRule(Jalderia.Common.EsxVmProtectionRule jalderiaRule)
		{
			// Each assignment in this initializer goes through a public setter and so marks the
			// object dirty; IsDirty = false has to stay last, or a freshly loaded rule would look
			// modified.
			var vSp = new EsxVmProtection
					  {
						  BackupMethod = jalderiaRule.backupMethod,
						  CbtBitmapMode = jalderiaRule.cbtBitmapMode,
						  ItemPath = jalderiaRule.itemPath,
						  PostSnapshotScript = jalderiaRule.postSnapshotScript,
						  PreSnapshotScript = jalderiaRule.preSnapshotScript,
						  Selection = CommonToBase(jalderiaRule.vmSelection),
						  DisableQuiescing = jalderiaRule.disableQuiescing,
						  IsDirty = false,
					  };

			return vSp;
		}

		internal Jalderia.Common.EsxVmProtectionRule ToEsxVmProtectionRule()
		{
			var jalderiaRule = new Jalderia.Common.EsxVmProtectionRule
						  {
							  backupMethod = this.BackupMethod,
							  cbtBitmapMode = this.CbtBitmapMode,
							  itemPath = this.ItemPath,
							  postSnapshotScript = this.PostSnapshotScript,
							  preSnapshotScript = this.PreSnapshotScript,
							  vmSelection = BaseToCommon(this.Selection),
							  disableQuiescing = this.DisableQuiescing,
						  };

			return jalderiaRule;
		}

		private static MetaItemSelection<Jalderia.Base.VSphereMetaItemFields> CommonToBase(Jalderia.Base.MetaItemSelection selection)
		{
			if(selection == null)
			{
				return null;
			}

			MetaItemSelection<Jalderia.Base.VSphereMetaItemFields> baseSelection;

			// Only a filter that exists and is not empty is wrapped in a SingleFilter; a null or
			// empty filter gives a selection with no filter, and the path and recursive flag are
			// kept either way.
			if(selection.filter != null && !selection.filter.IsEmpty)
			{
				Sdk.Searching.SearchFilter<Jalderia.Base.VSphereMetaItemFields> filter = new Sdk.Searching.SingleFilter<Base.VSphereMetaItemFields>(selection.filter);
				baseSelection = new MetaItemSelection<Base.VSphereMetaItemFields>(selection.path, filter, selection.recursive);
			}
			else
			{
				baseSelection = new MetaItemSelection<Base.VSphereMetaItemFields>(selection.path, null, selection.recursive);
			}

			return baseSelection;
		}

		private static Jalderia.Base.MetaItemSelection BaseToCommon(MetaItemSelection<Jalderia.Base.VSphereMetaItemFields> selection)
		{
			// A null selection becomes an empty Base.MetaItemSelection rather than null, so a rule
			// loaded with no selection and written back out carries an empty object, not null.
			if(selection == null)
			{
				return new Base.MetaItemSelection();
			}

			var commonSelection = new Base.MetaItemSelection
								  {
									  path = selection.Path,
									  recursive = selection.Recursive,
									  filter = selection.Filter != null ? selection.Filter.JalderiaSearchFilter : null,
								  };

			return commonSelection;
		}
	}
}
