/*
 * Reads an NTFS volume's master file table through USN change-journal device controls and builds a
 * folder and file tree under session.Volume. Scan opens the volume and creates the journal. It
 * queries the journal for NextUsn and stores an MFT_ENUM_DATA block. EnumerateFiles then pulls
 * batches of USN records and links them by file reference number. The volume handle and native
 * buffers are kept in fields, and Dispose releases them, so each instance is disposed after Scan
 * (NtfsScanMethod wraps it in using).
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using VALSAFEN.SharedContext.Logging;
using Operations.Logger;
using DorbeVex.Client.Library.Pinvoke;
using VALSAFEN.Client.Core.Engines.Domain;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner.ScanMethods
{
	public sealed class NtfsScanner : Logged, IDisposable
	{
		private bool _disposed;
		IntPtr _journalRootHandle = IntPtr.Zero;
		IntPtr _journalDataHandle = IntPtr.Zero;
		IntPtr _mftEnumDataHandle = IntPtr.Zero;
		IntPtr _fileStandardInfoHandle = IntPtr.Zero;
		IntPtr _objAttIntPtr = IntPtr.Zero;
		IntPtr _refPtr = IntPtr.Zero;
		uint _sizeOfFileStandardInfo;
		Win32Api.OBJECT_ATTRIBUTES _objAttributes;
		const ulong JournalAlocationDelta = 1048576UL; //allocate 1 mb advanced each time
		const ulong MaximumJournalSize = 8388608UL; // max journal size = 8 mb

		public void Scan(VolumeScanSession session)
		{
			// The volume handle is needed by every later device control. The journal is created
			// before it is queried, because SetupMftEnumDataBuffer needs its NextUsn.
			_journalRootHandle = GetJournalHandle(session.Volume);
			_journalDataHandle = CreateChangeJournal(_journalRootHandle, MaximumJournalSize, JournalAlocationDelta);
			_mftEnumDataHandle = SetupMftEnumDataBuffer(_journalRootHandle);
			_objAttributes = new Win32Api.OBJECT_ATTRIBUTES();
			_sizeOfFileStandardInfo = (uint)Marshal.SizeOf(typeof(Win32Api.FILE_STANDARD_INFORMATION));
			_fileStandardInfoHandle = Marshal.AllocHGlobal((int)_sizeOfFileStandardInfo);

			_objAttIntPtr = Marshal.AllocHGlobal(Marshal.SizeOf(_objAttributes));
			Win32Api.UNICODE_STRING usFileName;
			short sizeOfPtr = 8;

			_refPtr = Marshal.AllocHGlobal(sizeOfPtr);
			usFileName.Length = sizeOfPtr;
			usFileName.MaximumLength = sizeOfPtr;
			usFileName.Buffer = _refPtr;

			// The UNICODE_STRING is marshalled into _objAttIntPtr, and that buffer is then set as
			// the ObjectName of _objAttributes, with the volume handle as RootDirectory.
			Marshal.StructureToPtr(usFileName, _objAttIntPtr, true);
			_objAttributes.Length = Marshal.SizeOf(_objAttributes);
			_objAttributes.ObjectName = _objAttIntPtr;
			_objAttributes.RootDirectory = _journalRootHandle;
			const uint OBJ_CASE_INSENSITIVE = 0x00000040;
			_objAttributes.Attributes = OBJ_CASE_INSENSITIVE;
			EnumerateFiles(session, _mftEnumDataHandle, _journalRootHandle);
		}

		private IntPtr GetJournalHandle(DataUnit dataUnit)
		{
			// Opens the raw volume device: a volume named "C:" becomes "\\.\C:". Read and write
			// sharing are allowed so the volume stays usable by others.
			IntPtr fileHandle = Win32Api.CreateFile("\\\\.\\" + dataUnit.Name,
				Win32Api.GenericRead,
				Win32Api.FileShareRead | Win32Api.FileShareWrite,
				IntPtr.Zero,
				Win32Api.OpenExisting,
				0,
				IntPtr.Zero);
			if (fileHandle == IntPtr.Zero)
			{
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			return fileHandle;
		}

		private IntPtr SetupMftEnumDataBuffer(IntPtr journalRootHandle)
		{
			Win32Api.USN_JOURNAL_DATA usnJournalData;

			uint bytesReturned;
			// Only NextUsn from the journal data is used; it becomes the upper bound of the
			// enumeration.
			if (!Win32Api.DeviceIoControl(
				journalRootHandle,
				Win32Api.FSCTL_QUERY_USN_JOURNAL,
				IntPtr.Zero,
				0,
				out usnJournalData,
				Marshal.SizeOf(typeof(Win32Api.USN_JOURNAL_DATA)),
				out bytesReturned,
				IntPtr.Zero))
			{
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}

			// Starting at file reference 0 and covering USNs from 0 up to NextUsn asks for every
			// MFT record up to the time of the query.
			var mftEnumData = new Win32Api.MFT_ENUM_DATA()
			{
				StartFileReferenceNumber = 0,
				LowUsn = 0,
				HighUsn = usnJournalData.NextUsn
			};

			int sizeOfMftEnumData = Marshal.SizeOf(mftEnumData);
			IntPtr mftEnumDataHandle = Marshal.AllocHGlobal(sizeOfMftEnumData);
			Win32Api.ZeroMemory(mftEnumDataHandle, sizeOfMftEnumData);
			// EnumerateFiles later overwrites the first 8 bytes of this buffer to move the start
			// point forward; Dispose frees it.
			Marshal.StructureToPtr(mftEnumData, mftEnumDataHandle, true);
			return mftEnumDataHandle;
		}

		private IntPtr CreateChangeJournal(IntPtr journalHandle, ulong maximumSize, ulong allocationDelta)
		{
			var cujd = new Win32Api.CREATE_USN_JOURNAL_DATA
			{
				MaximumSize = maximumSize,
				AllocationDelta = allocationDelta
			};

			int sizeCujd = Marshal.SizeOf(cujd);
			// The input buffer is kept and returned so Dispose can free it through
			// _journalDataHandle.
			IntPtr dataHandle = Marshal.AllocHGlobal(sizeCujd);
			Win32Api.ZeroMemory(dataHandle, sizeCujd);
			Marshal.StructureToPtr(cujd, dataHandle, true);

			uint bytesReturned;
			if (!Win32Api.DeviceIoControl(
				journalHandle,
				Win32Api.FSCTL_CREATE_USN_JOURNAL,
				dataHandle,
				sizeCujd,
				IntPtr.Zero,
				0,
				out bytesReturned,
				IntPtr.Zero))
			{
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			return dataHandle;
		}

		private unsafe void EnumerateFiles(VolumeScanSession session, IntPtr mftEnumDataHandle, IntPtr journalRootHandle)
		{
			// Maps file reference numbers to data units. It is seeded with the root directory's
			// reference, so records whose parent is the root attach straight to session.Volume.
			Dictionary<ulong, DataUnit> frnToParent = new Dictionary<ulong, DataUnit>
			{
				{ FindUsnRecordId(session.Volume), session.Volume} // add root elements (such as c:\, d:\, e:\ and etc.)
			};

			int outBufferSize = 65544;
			// The output buffer holds one batch of records and is freed in finally, including when
			// cancellation throws.
			IntPtr outBuffer = Marshal.AllocHGlobal(outBufferSize);
			try
			{
				Win32Api.ZeroMemory(outBuffer, outBufferSize);
				int usnEnumBufferSize = sizeof(Win32Api.MFT_ENUM_DATA);
				// zeroBuffer points at the same MFT_ENUM_DATA block that is passed as input, so
				// writing to it changes where the next call starts.
				IntPtr zeroBuffer = mftEnumDataHandle;
				uint bytesReturned;
				while (true)
				{
					// The end-of-data error, ErrorHandleEof (38), ends the loop normally; any
					// other error is raised as a Win32Exception.
					if (!Win32Api.DeviceIoControl(journalRootHandle, Win32Api.FSCTL_ENUM_USN_DATA, mftEnumDataHandle, usnEnumBufferSize, outBuffer, outBufferSize, out bytesReturned, IntPtr.Zero))
					{
						const int ErrorHandleEof = 38;
						int lastError = Marshal.GetLastWin32Error();
						if (lastError == ErrorHandleEof)
						{
							break;
						}
						throw new System.ComponentModel.Win32Exception(lastError);
					}
					// The first 8 bytes of the output hold the next start reference number, and
					// the records follow them.
					var pData = new IntPtr(outBuffer.ToInt64() + sizeof(ulong)); // skip first 8 bytes

					while (bytesReturned > usnEnumBufferSize)
					{
						if (session.Cancel.IsCancellationRequested)
						{
							throw new TerminateScanningException();
						}
						Win32Api.USN_RECORD usnRecord = new Win32Api.USN_RECORD(pData);
						// Items with the system attribute get no entry, so their children, like
						// those of excluded folders, hang on a placeholder parent.
						if (IsNotSystemItem(usnRecord))
						{
							if (IsDirectory(usnRecord))
							{

								// An excluded folder gets no map entry; its children then get a
								// placeholder parent that no record renames or attaches.
								if (!session.FolderNamesToExclude.IsMatch(usnRecord.FileName))
								{
									DataUnit parent;
									// Records can arrive before their parent's record. A
									// placeholder directory is then created and keyed by the
									// parent's reference number.
									if (!frnToParent.TryGetValue(usnRecord.ParentFileReferenceNumber, out parent))
									{
										parent = session.Volume.NewDirectory("Parent " + usnRecord.FileName, false);
										frnToParent.Add(usnRecord.ParentFileReferenceNumber, parent);
									}
									DataUnit newDirectory;

									// If this directory was created earlier as someone's
									// placeholder parent, that node is renamed and reused, so
									// children already attached to it stay in place.
									if (frnToParent.TryGetValue(usnRecord.FileReferenceNumber, out newDirectory))
									{
										newDirectory.Rename(usnRecord.FileName);
									}
									else
									{
										newDirectory = session.Volume.NewDirectory(usnRecord.FileName, false);
										frnToParent.Add(usnRecord.FileReferenceNumber, newDirectory);
									}

									// Directories are attached only while they have no parent, so
									// a node is never added to the tree twice.
									if (newDirectory.Parent() == null)
									{
										parent.Add(newDirectory);
									}
								}
							}
							else if (session.FilterExtension.IsMatch(usnRecord.FileName))
							{
								var newFile = session.Volume.NewFile(usnRecord.FileName);

								DataUnit parent;
								if (!frnToParent.TryGetValue(usnRecord.ParentFileReferenceNumber, out parent))
								{
									parent = session.Volume.NewDirectory("Parent of " + usnRecord.FileName, false);
									frnToParent.Add(usnRecord.ParentFileReferenceNumber, parent);
								}

								parent.Add(newFile);
							}
						}
						pData = new IntPtr(pData.ToInt64() + usnRecord.RecordLength);
						bytesReturned -= usnRecord.RecordLength;
					}
					// The next start reference is copied from the output header into the input
					// block's first field, so the next call continues after this batch.
					Marshal.WriteInt64(zeroBuffer, Marshal.ReadInt64(outBuffer, 0));
				}
			}
			finally
			{
				Marshal.FreeHGlobal(outBuffer);
			}
		}

		private static bool IsDirectory(Win32Api.USN_RECORD usnRecord)
		{
			return ((usnRecord.FileAttributes & Win32Api.FileAttributeDirectory) != 0);
		}

		static bool IsNotSystemItem(Win32Api.USN_RECORD usnRecord)
		{
			return ((usnRecord.FileAttributes & Win32Api.FileAttributeSystem) == 0);
		}

		/// <summary>
		/// Opening the root directory with backup semantics yields a handle to a directory, not a
		/// file. The result joins the two 32-bit index halves: high 0x1 and low 0x5 give
		/// 0x100000005.
		/// </summary>
		ulong FindUsnRecordId(DataUnit dataUnit)
		{
			IntPtr fileHandle = Win32Api.CreateFile("\\\\.\\" + dataUnit.PathWeak() + @"\",
				0,
				Win32Api.FileShareRead | Win32Api.FileShareWrite,
				IntPtr.Zero,
				Win32Api.OpenExisting,
				Win32Api.FileFlagBackupSemantics,
				IntPtr.Zero);
			if (fileHandle == IntPtr.Zero)
			{
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			Win32Api.BY_HANDLE_FILE_INFORMATION info = new Win32Api.BY_HANDLE_FILE_INFORMATION();
			if (!Win32Api.GetFileInformationByHandle(fileHandle, out info))
			{
				Marshal.ThrowExceptionForHR(Marshal.GetHRForLastWin32Error());
			}
			return (((ulong)info.FileIndexHigh) << 32) | info.FileIndexLow;
		}

		public void Dispose()
		{
			// The _disposed flag makes a second call do nothing. Zero pointers are skipped, so
			// Dispose also works after Scan failed partway.
			if (_disposed) return;
			_disposed = true;
			FreeHgGlobal(_fileStandardInfoHandle, "_fileStandardInfoHandle");
			FreeHgGlobal(_objAttIntPtr, "_objAttIntPtr");
			FreeHgGlobal(_refPtr, "_refPtr");
			// SafeFileHandle with ownsHandle set to true closes the raw volume handle when it is
			// disposed.
			new SafeFileHandle(_journalRootHandle, true).Dispose();
			FreeHgGlobal(_journalDataHandle, "_journalDataHandle");
			FreeHgGlobal(_mftEnumDataHandle, "_mftEnumDataHandle");
		}

		private void FreeHgGlobal(IntPtr intPtr, string nameOfIntPtr)
		{
			if (intPtr == IntPtr.Zero)
			{
				return;
			}

			try
			{
				// Errors are logged instead of thrown, so the remaining buffers are still
				// released.
				Marshal.FreeHGlobal(intPtr);
			}
			catch (Exception ex)
			{
				Log.Error("IntPtr: " + nameOfIntPtr, ex);
			}
		}

	}
}
