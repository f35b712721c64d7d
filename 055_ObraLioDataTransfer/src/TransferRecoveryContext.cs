/*
 * Describes a recovery of exactly one file, with fixed answers: one file, the given total size, no
 * directories or roots, fail-over turned off and no earlier versions. The members that would need
 * a target location throw NotSupportedException, and Cleanup does nothing. BackupsetRecoveryFile
 * builds one of these for each file it wraps.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.AccountManagement.User;
using Caliburn.Micro;

namespace ObraLio.DataTransfer
{
    class TransferRecoveryContext : IRecoveryContext
    {
        [NotNull]
        private readonly DataUnit _file;
        [NotNull]
        private readonly IEventAggregator _eventAggregator = new EventAggregator();

        public TransferRecoveryContext([NotNull] DataUnit file, [NotNull] Account account, long size)
        {
            _file = file;
            Account = account;
            TotalSize = size;
        }

        public Account Account { get; private set; }

        public long TotalSize { get; private set; }

        public int TotalCount
        {
            get
            {
                // Fixed at 1 to match the single entry that GetRecoveryFiles returns.
                return 1;
            }
        }

        public string RecoveryDirectory
        {
            get
            {
                // No recovery directory exists, because content is streamed rather than written to
                // disk.
                return string.Empty;
            }
        }

        public string TempDirectory
        {
            get
            {
                return string.Empty;
            }
        }

        public string UncompressDirectory
        {
            get
            {
                return string.Empty;
            }
        }

        public bool TurnOffFailOverRecovery
        {
            get
            {
                // Fail-over recovery is always reported as off.
                return true;
            }
        }

        public bool RecoverAllVersion
        {
            get
            {
                return false;
            }
        }

        public IEnumerable<DataUnit> GetRecoveryFiles()
        {
            // A new one-element array is built on each call.
            return new [] { _file };
        }

        public void Cleanup()
        {
            
        }
        
        public string GetRecoveryFileLongPath(string system, string fileName)
        {
            // Asking for a file path on disk is not supported in this context.
            throw new System.NotSupportedException();
        }

        public bool RecoveringToOriginalLocation
        {
            get
            {
                return false;
            }
        }

        public string RecoveryId
        {
            get
            {
                return string.Empty;
            }
        }

        public IReadOnlyList<DataUnit> Systems
        {
            get
            {
                // A new empty array on each call, since no systems are involved.
                return new DataUnit[0];
            }
        }

        public bool IncludePath
        {
            get
            {
                return false;
            }
        }

        public IReadOnlyDictionary<DataUnit, DataUnit> RecoveryRoots
        {
            get
            {
                // A new empty dictionary on each call.
                return new Dictionary<DataUnit, DataUnit>();
            }
        }

        public void SetRecoveryDirectory(string recoveryDirectory)
        {
            // The recovery directory cannot be changed in this context.
            throw new System.NotSupportedException();
        }

        public IEventAggregator EventAggregator
        {
            get
            {
                return _eventAggregator;
            }
        }
    }
}
