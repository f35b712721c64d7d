/*
 * Models one server database as a container data unit that decides which kind of backup to run and
 * finds its files on disk. AddFile registers directory and wildcard pairs, which GetFiles,
 * GetLogFiles and DatabaseFile expand when read. The decision weighs the schedule type, the
 * locally known full and incremental backup dates, and the dates the server reports.
 * IsBackupRequired asks IsFullBackup first and then IsIncremental, which runs IsFullBackup again
 * before checking the incremental interval.
 */
namespace VALSAFEN.Client.Core.Engines.Backup.ServerBackup.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Alphaleonis.Win32.Filesystem;
    using Engines.Domain;
    using Operations;
    using Operations.Logger;
    using DorbeVex.ObraLio.Contracts;

    public abstract class ServerDatabase : ContainerDataUnit
    {
        /// <summary>
        /// Filled on the first read of DatabaseFile that finds a match; while nothing matches it
        /// stays null and the search reruns on every read.
        /// </summary>
        private string _databaseFile;
        private readonly List<FileDescriptor> _dbFiles;
        private short _fullBackupEvery;
        private short _incBackupEvery;

        /// <summary>
        /// Defaults to a 30-day retention policy and Windows authentication. Setting IncBackupEvery
        /// here runs the subclass's ValidateIncBackupEveryValue before the subclass constructor
        /// body, so an override must not depend on fields that body sets.
        /// </summary>
        protected ServerDatabase(string name, string id, short fullBackupEvery = 30, short incBackupEvery = 2) : base(name)
        {
            DatabaseID = id;
            _dbFiles = new List<FileDescriptor>();
            RetentionPolicyEnabled = true;
            RetentionPolicyDays = 30;
            RetentionPolicyKeepLatest = false;
            FullBackupEvery = fullBackupEvery;
            IncBackupEvery = incBackupEvery;
            WindowsAuthorizationUsed = true;
        }

        public bool KeepLatestBackupLocal { get; set; }

        public DateTime FullBackupDateFromServer { get; set; }

        public DateTime IncrementalBackupDateFromServer { get; set; }

        public DateTime FullBackupDateKnown { get; set; }

        public DateTime IncrementalBackupDateKnown { get; set; }

        public bool SelectedForBackup { get; set; }

        public string DatabaseID { get; }

        public long RetentionPolicyDays { get; set; }

        public bool RetentionPolicyEnabled { get; set; }

        public bool RetentionPolicyKeepLatest { get; set; }

        public bool Offline { get; set; }

        public bool IsRecoveryDB { get; set; }

        public ScheduleTypes ScheduleType { get; set; }

        public ServerUnit ServerUnit
        {
            get { return Parent() as ServerUnit; }
        }

        public override long Size { get; set; }

        public string DatabaseFile
        {
            // Takes the first expanded file whose path ends with MainFileExtension, compared
            // case-sensitively.
            get { return _databaseFile ?? (_databaseFile = GetFiles().FirstOrDefault(child => child.EndsWith(MainFileExtension))); }
        }

        public IEnumerable<string> FileDescriptors
        {
            // Yields each registered directory joined with its wildcard pattern, not the files
            // that pattern matches.
            get { return _dbFiles.Select(file => Alphaleonis.Win32.Filesystem.Path.Combine(file.Path, file.Specification)); }
        }

        public short FullBackupEvery
        {
            get { return _fullBackupEvery; }
            set
            {
                if (value <= 0)
                    throw new ArgumentException(value.ToString());
                _fullBackupEvery = value;
            }
        }

        public short IncBackupEvery
        {
            get { return _incBackupEvery; }
            set
            {
                ValidateIncBackupEveryValue(value);
                _incBackupEvery = value;
            }
        }

        public bool CanRetent()
        {
            // True only when retention is enabled and there is a positive day limit or the
            // keep-latest flag; the constructor defaults make it true.
            return (RetentionPolicyEnabled && (RetentionPolicyDays > 0 || RetentionPolicyKeepLatest));
        }

        public void AddFile(string filePath, string specification)
        {
            _dbFiles.Add(new FileDescriptor(filePath, specification));
        }

        public IEnumerable<string> GetFiles()
        {
            // Expands every descriptor afresh on each enumeration, so changes on disk between
            // reads show up and nothing is cached.
            return _dbFiles.SelectMany(fileDescriptor => Directory.GetFiles(fileDescriptor.Path, fileDescriptor.Specification));
        }

        public IEnumerable<string> GetLogFiles()
        {
            return GetFiles().Where(file => file.EndsWith(LogFileExtension));
        }

        public override bool Exists()
        {
            throw new NotSupportedException();
        }

        public override string ToString()
        {
            return Name;
        }

        public string InstanceName
        {
            // Reads the base class parent field directly and gives an empty string rather than
            // null when there is no parent.
            get { return parent == null ? string.Empty : parent.Name; }
        }

        public bool IsBackupRequired(BackupType backupType, DateTime? serverLastFullDateTime = null)
        {
            // Log-only or differential requests count as required regardless of dates; otherwise,
            // when IsFullBackup says no, IsIncremental repeats that check and then tests the
            // incremental interval.
            return backupType.HasAny(BackupType.TNLogOnly | BackupType.DiffOnly)
                   || IsFullBackup(backupType)
                   || IsIncremental(backupType);
        }

        private DateTime MaxBackupDateKnown
        {
            get
            {
                return FullBackupDateKnown > IncrementalBackupDateKnown
                           ? FullBackupDateKnown
                           : IncrementalBackupDateKnown;
            }
        }

        private DateTime MaxBackupDateServer
        {
            get
            {
                return FullBackupDateFromServer > IncrementalBackupDateFromServer
                           ? FullBackupDateFromServer
                           : IncrementalBackupDateFromServer;
            }
        }

        public virtual bool IsFullBackup(BackupType backupType)
        {
            // The checks run in a fixed order: a forced schedule, a never-set known full date, a
            // newer server-side backup, then the old scheduler reaching the full interval;
            // anything else returns false.
            using (var op = this.Operation(0, "IsFullBackup", ReportLogModes.AutomaticOpStatusUpdate, LogLevel.Debug))
            {
                if (ScheduleType == ScheduleTypes.Forced)
                {
                    op.Debug("Performing Full Backup due to Forced flag.");
                    return true;
                }

                if (FullBackupDateKnown == default(DateTime))
                {
                    op.Debug("Performing Full Backup due to FullBackupDateKnown is empty.");
                    return true;
                }
                // True when the server holds a backup newer than any date this client recorded,
                // which the log message attributes to a third-party backup.
                if (ThirdPartAppBackupPerformed)
                {
                    op.Debug("Performing Full Backup due to ThirdPartAppBackupPerformed.\tMaxBackupDateServer = {0}\tMaxBackupDateKnown = {1}\tFullBackupDateFromServer = {2}\tIncrementalBackupDateFromServer = {3}\tFullBackupDateKnown = {4}\tIncrementalBackupDateKnown = {5}",
                        MaxBackupDateServer.ToLocalTime(), MaxBackupDateKnown.ToLocalTime(), FullBackupDateFromServer.ToLocalTime(), IncrementalBackupDateFromServer.ToLocalTime(),
                        FullBackupDateKnown.ToLocalTime(), IncrementalBackupDateKnown.ToLocalTime());
                    return true;
                }

                if (ScheduleType == ScheduleTypes.OldSchedulerTask && IsFullScheduleDate)
                {
                    op.Debug("Performing Full Backup due to Old Schedule Task and is time for FullBackup.\tMaxBackupDateServer = {0}\tMaxBackupDateKnown = {1}\tFullBackupDateFromServer = {2}\tIncrementalBackupDateFromServer = {3}\tFullBackupDateKnown = {4}\tIncrementalBackupDateKnown = {5}",
                        MaxBackupDateServer.ToLocalTime(), MaxBackupDateKnown.ToLocalTime(), FullBackupDateFromServer.ToLocalTime(), IncrementalBackupDateFromServer.ToLocalTime(),
                        FullBackupDateKnown.ToLocalTime(), IncrementalBackupDateKnown.ToLocalTime());
                    return true;
                }

                op.Debug("Performing Incremental Backup because there is no reasons for Full Backup.");
                return false;
            }
        }

        public bool IsIncremental(BackupType backupType)
        {
            // A full backup outranks an incremental one, so this is false whenever IsFullBackup is
            // true, even if the incremental interval has passed.
            if (IsFullBackup(backupType))
            {
                return false;
            }
            return IsIncrementalScheduleDate;
        }

        private bool ThirdPartAppBackupPerformed
        {
            // Both maxima pass through ToLocalTime before the comparison; a server date on the 5th
            // against a known date on the 3rd gives true.
            get { return MaxBackupDateServer.ToLocalTime() > MaxBackupDateKnown.ToLocalTime(); }
        }

        public bool IsIncrementalScheduleDate
        {
            get
            {
                // Counts calendar days since the later known backup, ignoring the time of day.
                // With a known date on the 1st, today the 3rd and IncBackupEvery 2, the gap is 2
                // and the check passes; a never-set date gives a huge gap and also passes.
                return (DateTime.Now.Date - MaxBackupDateKnown.Date).TotalDays >= IncBackupEvery;
            }
        }

        public bool IsFullScheduleDate
        {
            get
            {
                // Counts days from the last known full backup against the full interval; with the
                // default of 30, a full backup on the 1st of a 31-day month falls due on the 31st.
                return (DateTime.Now.Date - FullBackupDateKnown.Date).TotalDays >= _fullBackupEvery;
            }
        }

        protected abstract void ValidateIncBackupEveryValue(short value);

        public abstract string MainFileExtension { get; }

        public abstract string LogFileExtension { get; }

        public bool WindowsAuthorizationUsed { get; set; }

        public string User { get; set; }

        public string Password { get; set; }

        public string TempBackupFolder { get; set; }

        /// <summary>
        /// A directory and wildcard pattern handed together to Directory.GetFiles.
        /// </summary>
        private struct FileDescriptor
        {
            public FileDescriptor(string path, string specification)
                : this()
            {
                Path = path;
                Specification = specification;
            }

            public string Path { get; }

            public string Specification { get; }
        }
    }
}
