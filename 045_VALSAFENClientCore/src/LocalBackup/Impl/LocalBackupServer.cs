namespace VALSAFEN.Client.Core.LocalBackup.Impl
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Threading;
  using VALSAFEN.Client.Core.DB.LocalBackup;
  using VALSAFEN.Client.Core.Domain;
  using Operations.Logger;
  using VALSAFEN.Client.Core.Logging;
  using VALSAFEN.Client.Core.Secure;
  using VALSAFEN.Client.Core.Engines.Backup.LocalBackup;
  using VALSAFEN.Client.Core.Engines.Domain;
  using VALSAFEN.Client.Core.Engines.Backup;
  using VALSAFEN.Client.Core.Engines.Backup.LocalBackup.Impl;

  /// <summary>
  /// An implementation of a Local Backup server.
  /// </summary>
  public class LocalBackupServer : ILocalBackupServer
  {
    /// <summary>
    /// One logger per class, resolved through the shared factory by the declaring type.
    /// </summary>
    private static readonly ILog Log = LogManager.GetLog(MethodBase.GetCurrentMethod().DeclaringType);

    private readonly string _pathToLocalBackupFolder;
    private readonly ILocalBackupConfigRepository _localBackupConfigRepository;
    private readonly ILocalBackupFilesRepository _localBackupFilesRepository;

    private readonly object _sync = new object();
    /// <summary>
    /// Hashes uploaded through this instance; compared ignoring case, matching the case-insensitive
    /// hash comparison in Upload.
    /// </summary>
    private readonly HashSet<string> _fileHashes = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);

    /// <summary>
    /// Initializes a new instance of the <see cref="LocalBackupServer" /> class.
    /// </summary>
    /// <param name="pathToLocalBackupFolder">The path to the local backup folder.</param>
    /// <param name="localBackupConfigRepository">The local backup configuration repository.</param>
    /// <param name="localBackupFilesRepository">The local backup files repository.</param>
    public LocalBackupServer(
      string pathToLocalBackupFolder,
      ILocalBackupConfigRepository localBackupConfigRepository,
      ILocalBackupFilesRepository localBackupFilesRepository)
    {
      if (string.IsNullOrEmpty(pathToLocalBackupFolder))
      {
        throw new ArgumentNullException("pathToLocalBackupFolder");
      }

      if (localBackupConfigRepository == null)
      {
        throw new ArgumentNullException("localBackupConfigRepository");
      }

      if (localBackupFilesRepository == null)
      {
        throw new ArgumentNullException("localBackupFilesRepository");
      }

      this._pathToLocalBackupFolder = pathToLocalBackupFolder;
      this._localBackupConfigRepository = localBackupConfigRepository;
      this._localBackupFilesRepository = localBackupFilesRepository;
      Log.Info("Created: {0}", DateTime.Now);
    }

    /// <summary>
    /// Uploads the file to local storage.
    /// </summary>
    /// <param name="file">The fingerprint of the file.</param>
    /// <param name="name">The file name to save on the server.</param>
    /// <param name="isBaseline">Is the file baseline.</param>
    /// <param name="encKey">Client encryption key.</param>
    public void Upload(Fingerprint file, string name, bool isBaseline, IEncKey encKey)
    {
      try
      {
        if (file == null)
        {
          throw new ArgumentNullException("file");
        }

        if (string.IsNullOrEmpty(name))
        {
          // A missing name becomes a new GUID in "N" form, i.e. 32 hex digits with no dashes, so
          // the archive still gets a unique file name.
          name = Guid.NewGuid().ToString("N");
        }

        Log.Info(" upload fingerprint: {0} : {1} : {2}", file.Path, file.ModifyDateUtc, file.Hash);

        // The hash set is shared across calls, so every read and write of it takes the same lock.
        lock (this._sync)
        {
          // A hash already stored by this instance ends the upload before the catalog is
          // consulted.
          if (this._fileHashes.Contains(file.Hash))
          {
            return;
          }
        }

        var newLocalBackupArchive = new LocalBackupArchive
                                      {
                                        ArchiveName = name,
                                        FilePath = file.Path,
                                        BackupDate = DateTime.UtcNow,
                                        ModifiedDate = file.ModifyDateUtc,
                                        IsBaseline = isBaseline,
                                        FileSha256hash = file.Hash,
                                      };

        // A null result from the repository is treated the same as no earlier backup.
        var lastBackup = this._localBackupFilesRepository.GetByFilePath(newLocalBackupArchive.FilePath) ?? new List<LocalBackupArchive>();

        // With no earlier backup the archive is always marked baseline, whatever the caller
        // passed.
        newLocalBackupArchive.IsBaseline = isBaseline || !lastBackup.Any();

        if (!lastBackup.Any())
        {
          Log.Info("last backup for '{0}' is empty", file.Path);
        }

        foreach (var f in lastBackup)
        {
          Log.Info("Old file: {0} : {1} : {2} : {3}", f.FilePath, f.ModifiedDate, f.IsBaseline, f.FileSha256hash);
        }

        // Skips when any earlier entry has the same modified date or the same hash (ignoring
        // case). Either match alone is enough.
        if (lastBackup.Any(p => (p.ModifiedDate == file.ModifyDateUtc) || string.Compare(p.FileSha256hash, file.Hash, StringComparison.InvariantCultureIgnoreCase) == 0))
        {
          return;
        }

        var filePathToSave = Path.Combine(this._pathToLocalBackupFolder, name);
        // FileMode.Create makes an empty file, or truncates an existing one with the same name.
        using (File.Open(filePathToSave, FileMode.Create))
        {
        }

        // The catalog entry is written only after the archive file was created; if that fails,
        // nothing is recorded.
        _localBackupFilesRepository.InsertOrUpdate(new[] { newLocalBackupArchive });

        lock (this._sync)
        {
          // The hash is remembered only after both the file and the catalog entry succeeded.
          this._fileHashes.Add(file.Hash);
        }
      }
      catch (Exception ex)
      {
        // Logged here, then rethrown with its stack kept, so callers still see the failure.
        Log.Warn(ex);
        throw;
      }
    }

    /// <summary>
    /// Gets the last backup of a path.
    /// </summary>
    /// <param name="filePath">The file path.</param>
    /// <returns>returns the last archive in the data store</returns>
    public List<LocalBackupArchive> GetLastBackup(string filePath)
    {
      if (string.IsNullOrEmpty(filePath))
      {
        throw new ArgumentNullException("filePath");
      }

      return (_localBackupFilesRepository.GetByFilePath(filePath));
    }

    /// <summary>
    /// Loads the last backup configuration.
    /// </summary>
    /// <returns>Last backup configuration</returns>
    public LocalBackupConfigData LoadConfig()
    {
      return _localBackupConfigRepository.LoadConfig();
    }

    /// <summary>
    /// Copies the unit into a zip archive of the local backup folder and records it in the
    /// catalog, under the same rules as Upload: a path whose last backups hold the same modified
    /// date or hash is skipped, and the first archive of a path is its baseline.
    /// </summary>
    public void BackupLocally(DataUnit fileUnit, Fingerprint earlyLoadedFingerprint, IBackupSession session, bool force = false)
    {
      var file = earlyLoadedFingerprint ?? fileUnit.Fingerprint;
      var lastBackup = this._localBackupFilesRepository.GetByFilePath(file.Path) ?? new List<LocalBackupArchive>();
      if (lastBackup.Any(p => (p.ModifiedDate == file.ModifyDateUtc) || string.Compare(p.FileSha256hash, file.Hash, StringComparison.InvariantCultureIgnoreCase) == 0))
      {
        return;
      }

      var name = Guid.NewGuid().ToString("N");
      LocalFileUploader.UploadFileLocally(name, fileUnit, Path.Combine(this._pathToLocalBackupFolder, name), session.BackupTerminationToken);
      _localBackupFilesRepository.InsertOrUpdate(new[]
      {
        new LocalBackupArchive
        {
          ArchiveName = name,
          FilePath = file.Path,
          BackupDate = DateTime.UtcNow,
          ModifiedDate = file.ModifyDateUtc,
          IsBaseline = !lastBackup.Any(),
          FileSha256hash = file.Hash,
        }
      });
    }

    /// <summary>
    /// Extracts the archive named fileName from the local backup folder into targetPath.
    /// </summary>
    public void RecoverFile(string fileName, string targetPath, CancellationToken token, LocalBackupChanged localBackupChanged = null, LocalBackupBytesRead localBackupBytesRead = null)
    {
      LocalFileDownloader.RecoverFile(Path.Combine(this._pathToLocalBackupFolder, fileName), targetPath, token, localBackupChanged, localBackupBytesRead);
    }

    /// <summary>
    /// Removes every archive of the units' paths from the folder and the catalog.
    /// </summary>
    public void DeleteUnits(IEnumerable<DataUnit> units, bool force = false)
    {
      foreach (var unit in units)
      {
        var path = unit.Path();
        foreach (var archive in this._localBackupFilesRepository.GetByFilePath(path))
        {
          File.Delete(Path.Combine(this._pathToLocalBackupFolder, archive.ArchiveName));
        }

        this._localBackupFilesRepository.Delete(path);
      }
    }

    public void DeleteUnit(DataUnit unit, bool force = false)
    {
      DeleteUnits(new[] { unit }, force);
    }

    /// <summary>
    /// The latest archive of the file path fileName.
    /// </summary>
    public bool TryGetArchiveData(string fileName, out LocalBackupArchive archive)
    {
      archive = this._localBackupFilesRepository.GetByFilePath(fileName).LastOrDefault();
      return archive != null;
    }

    public bool TryGetArchiveDataByArchiveName(string archiveName, out LocalBackupArchive archive)
    {
      archive = this._localBackupFilesRepository.GetByArchiveName(archiveName);
      return archive != null;
    }

    public IEnumerable<LocalBackupRecoveryData> ExecuteRecoveryDataReader(CancellationToken cancel)
    {
      return this._localBackupFilesRepository.ExecuteRecoveryDataReader(cancel);
    }

    public IEnumerable<LocalBackupArchive> GetArchiveDataByHashes(IEnumerable<string> hashes)
    {
      return this._localBackupFilesRepository.GetByHashes(hashes);
    }

    /// <summary>
    /// Archives and catalog rows are written as each call makes them, so nothing is pending.
    /// </summary>
    public void Flush()
    {
    }
  }
}
