/*
 * Walks the files and folders of a backup set, looks each file up in the protect repository, and
 * yields lists of files that still need work, each list holding up to a given count. Files whose
 * record shows them unchanged and backed up are reported to the listener as unchanged and left
 * out. The others are added with the stored hash when the record's hash can be reused. The
 * repository reader is disposed before each yield and a new one is opened after it, so no reader
 * stays open while the caller handles a batch. Cancellation is checked for each file and around
 * each yield.
 */
using System.Collections.Generic;
using System.Threading;
using VALSAFEN.Client.Core.DB;
using VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces;
using VALSAFEN.Client.Core.Engine.Events;
using VALSAFEN.Client.Core.Helpers;

namespace VALSAFEN.Client.Core.Engine.Batcher
{
	public class UnknownFileBatcher : IFileBatcher
	{
		#region Dependencies

		private readonly FileBackupset _backupset;
		private readonly IProtectRepository _protectRepository;
		private readonly IFileEventListener _fileListener;
		private readonly IFileEnumerator _enumerator;
		private readonly CancellationToken _cancel;

		#endregion

		public UnknownFileBatcher(FileBackupset backupset, IFileEnumerator enumerator, IProtectRepository protectRepository,
			IFileEventListener fileListener, CancellationToken cancel)
		{
			_cancel = cancel;
			_backupset = backupset;
			_protectRepository = protectRepository;
			_fileListener = fileListener;
			_enumerator = enumerator;
		}

		/// <summary>
		/// Files are added in enumeration order. Example with batch 3 and files A (protected), B,
		/// C, D, E: A is reported as unchanged, then [B, C, D] is yielded, then [E] at the end.
		/// With a batch of 0 or less, every batch holds one file.
		/// </summary>
		public IEnumerable<List<FileEntryHash>> TakeNext(int batch)
		{
			var batchFiles = new List<FileEntryHash>();

			var dbReader = _protectRepository.OpenReader();
			foreach (FileEntry file in _enumerator.Enumerate(_backupset.Folders, _backupset.Files))
			{
				if (_cancel.IsCancellationRequested)
				{
					dbReader.Dispose();
					yield break;
				}
					
				IProtectRecord record = dbReader.Read(file.Path);

				var fileType = DetectFileType(record, file);

				if (fileType == FileTypes.Protected)
				{
					if (_fileListener != null)
					{
						_fileListener.OnUnchanged(record);
					}
					continue;
				}
				// Only a file whose modify time matches the record but which has no backup date
				// reuses the stored hex hash; Unknown and Changed files get a null hash.
				var hash = fileType == FileTypes.Calculated ? HexHelper.FromHex(record.Hash) : null;
				batchFiles.Add(new FileEntryHash(file, hash));

				if (batchFiles.Count >= batch)
				{
					dbReader.Dispose();
					if (_cancel.IsCancellationRequested)
						yield break;

					yield return batchFiles;

					if (_cancel.IsCancellationRequested)
						yield break;

					batchFiles = new List<FileEntryHash>();
					dbReader = _protectRepository.OpenReader();
				}
			}

			dbReader.Dispose();
			if (batchFiles.Count > 0)
			{
				yield return batchFiles;
			}
		}

		/// <summary>
		/// A missing record gives Unknown. An empty or different stored modify time gives Changed.
		/// A matching time with no backup date gives Calculated. Anything else is Protected.
		/// </summary>
		private FileTypes DetectFileType(IProtectRecord record, FileEntry file)
		{
			if (record == null)
				return FileTypes.Unknown;

			if (record.ModifyDateUtc == default(System.DateTime) || record.ModifyDateUtc != file.ModifiedUtc)
			{
				return FileTypes.Changed;
			}

			if (record.BackupDateUtc == default(System.DateTime))
			{
				return FileTypes.Calculated;
			}

			return FileTypes.Protected;
		}
		#region Type definitions

		private enum FileTypes
		{
			Unknown,
			Changed,
			Calculated,
			Protected
		}

		#endregion
	}
}
