/*
 * Data holders describing VSS backup metadata: a backup components document with per-writer
 * metadata, components with their file lists and flags, dependencies between components, partial
 * and differenced files, excluded writers and failed components. VssBackupMetadata,
 * VssExcludedWriter and VssFailedComponent lack the Serializable attribute, unlike the other
 * classes here.
 */
using System;
using System.Collections.Generic;
using Jalderia.Base;

namespace Jalderia.Base.Vss
{
	public class VssBackupMetadata
	{
		public string BackupComponentsDocument;
		public IEnumerable<VssWriterMetadata> WritersMetadata;
	}

	[Serializable]
	public class VssComponentInfo
	{
		public VssComponentType Type;
		public string LogicalPath;
		public string ComponentName;
		public string Caption;
		public bool RestoreMetadata;
		public bool Selectable; // component can be selected for backup
		public bool SelectableForRestore; // component can be selected for restore, settable only during backup?
		public VssComponentFlags ComponentFlags;
		public bool IsExcluded;
		public IEnumerable<VssFileDescInfo> Files;
		public IEnumerable<VssFileDescInfo> DatabaseFiles;
		public IEnumerable<VssFileDescInfo> DatabaseLogFiles;
		/// <summary>
		/// Each dependency names its target by component name, logical path and writer id.
		/// </summary>
		public IEnumerable<VssDependencyInfo> Dependencies;
		public IEnumerable<VssPartialFile> PartialFiles;
		public IEnumerable<VssDifferencedFile> DifferencedFiles;
	}

	[Serializable]
	public class VssDependencyInfo
	{
		public string ComponentName;
		public string LogicalPath;
		public Guid WriterId;
	}

	[Serializable]
	public class VssDifferencedFile
	{
		public string FileSpec;
		public DateTime LastModifyTime;
		public string LsnString;
		public string Path;
		public bool Recursive;
	}

	public class VssExcludedWriter
	{
		public string WriterName;
		public IEnumerable<string> InstanceNames;
	}

	public class VssFailedComponent
	{
		public string ComponentName;
		public string LogicalPath;
	}
}
