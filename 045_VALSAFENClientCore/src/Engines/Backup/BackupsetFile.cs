/*
 * Represents one local file in a backup set and reaches the disk through the long-path file API.
 * Size and modification time are read lazily from Path() and cached in fields, with sentinels
 * marking "not read yet": -1 for the size and the default DateTime for the time. The second
 * constructor fills both caches up front, so no disk query is needed for them. Read failures are
 * logged or swallowed and become 0 or the default DateTime rather than exceptions. Version access
 * and the property setters throw NotSupportedException.
 */
using Alphaleonis.Win32.Filesystem;
using DorbeVex.Common;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Exceptions;
using VALSAFEN.Client.Core.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using File = Alphaleonis.Win32.Filesystem.File;
using FileInfo = Alphaleonis.Win32.Filesystem.FileInfo;

namespace VALSAFEN.Client.Core.Engines.Backup
{
    [System.Diagnostics.DebuggerDisplay("{Path()}")]
    public class BackupsetFile : TerminalDataUnit
    {
        private static readonly ILog Log = Context.I.LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

        private DateTime _modifyTimeUtc;

        public BackupsetFile(string name)
            : base(name)
        {
            ID = -1;
        }

        public BackupsetFile(string name, long size, DateTime modifyTimeUtc)
            : base(name)
        {
            ID = -1;
            // The _size field initializer (-1) runs before this body, so the passed size replaces
            // it. Passing -1 leaves the size to be read from disk on first use.
            _size = size;
            _modifyTimeUtc = modifyTimeUtc;
        }

        public override bool CanOpen()
        {
            try
            {
                // Opening and at once disposing the stream probes access. Any exception, such as a
                // missing file or denied access, gives false.
                using (File.OpenRead(Alphaleonis.Win32.Filesystem.Path.GetLongPath(Path())))
                {
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        public override Stream OpenRead()
        {
            try
            {
                return File.OpenRead(Alphaleonis.Win32.Filesystem.Path.GetLongPath(Path()));
            }
            catch (IOException e)
            {
                // Only a locked file on a UNC path becomes LockedFileBackupNotSupportedException.
                // Every other IOException, including a locked local file, is rethrown unchanged.
                if (e.FileIsLocked() && Alphaleonis.Win32.Filesystem.Path.IsUncPath(Path()))
                {
                    throw LockedFileBackupNotSupportedException.ForNotLocal();
                }

                throw;
            }
        }

        public override DateTime ModificationTime
        {
            get => ModificationTimeUtc().ToLocalTime();
            set => throw new NotSupportedException();
        }

        public override DateTime ModificationTimeUtc()
        {
            // A failed lookup returns the default DateTime, which is also the "not read" sentinel,
            // so the lookup is tried again on the next call.
            if (_modifyTimeUtc == default(DateTime))
            {
                _modifyTimeUtc = GetModificationTimeUtc(Path());
            }

            return _modifyTimeUtc;
        }

        protected static DateTime GetModificationTimeUtc(string path)
        {
            try
            {
                return File.GetLastWriteTimeUtc(Alphaleonis.Win32.Filesystem.Path.GetLongPath(path));
            }
            catch (Exception e)
            {
                Log.Error("Unable to get LastWriteTime for [{0}]. {1}", path, e.Message);
                return default(DateTime);
            }
        }

        public override bool Exists()
        {
            return Exists(Path());
        }

        protected static bool Exists(string path)
        {
            return File.Exists(Alphaleonis.Win32.Filesystem.Path.GetLongPath(path));
        }

        private long _size = -1;

        public override long Size
        {
            get
            {
                // On failure, SizeIsUnknown is set and 0 is cached, so later calls return 0
                // without retrying or logging again.
                if (_size == -1)
                {
                    try
                    {
                        var longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(Path());
                        _size = new FileInfo(longPath).Length;
                    }
                    catch (Exception e)
                    {
                        SizeIsUnknown = true;
                        Log.Error("Unable to get Size for [{0}]. {1}", Path(), e.Message);
                        _size = 0;
                    }
                }

                return _size;
            }

            set => throw new NotSupportedException("This operation is not supported");
        }

        public override bool TryGetSize(out long size)
        {
            // Shares the cache and sentinel with Size but never logs. It returns true even when
            // the size could not be read, which leaves SizeIsUnknown as the only sign of failure.
            if (_size == -1)
            {
                try
                {
                    var longPath = Alphaleonis.Win32.Filesystem.Path.GetLongPath(Path());
                    _size = new FileInfo(longPath).Length;
                }
                catch (Exception)
                {
                    // No exception logging. 
                    // Reasons: All exceptions are usual.
                    SizeIsUnknown = true;
                    _size = 0;
                }
            }

            size = _size;
            return true;
        }

        /// <summary>
        /// Nothing is cached here: each access queries the file again, using Path() directly.
        /// </summary>
        public override FileAttributes FileAttributes => new FileInfo(Path()).Attributes;

        public override DataUnitVersion CurrentVersion
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        public override DataUnitVersion[] Versions() => throw new NotSupportedException();

        public override int VersionsCount => 0;

        public override IEnumerable<DataUnit> Enumerate(DataUnitEnumerationExceptionHandler failureHandler = null)
        {
            try
            {
                // One file-system entry query refreshes both the cached size, replacing any
                // earlier value, and the reparse-point flag before the base enumeration runs. A
                // failure is only logged, and the previous values stay.
                var info = File.GetFileSystemEntryInfo(Alphaleonis.Win32.Filesystem.Path.GetLongPath(Path()));
                _size = info.FileSize;
                IsReparsePoint = info.IsReparsePoint;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }

            return base.Enumerate(failureHandler);
        }
    }
}
