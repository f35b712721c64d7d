namespace DorbeVex.Api.Online.Recover
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;

  using VALSAFEN.Client.Core.DB;
  using VALSAFEN.Client.Core.Engines.Domain;
  using VALSAFEN.Client.Core.Engines.Recovery;
  using VALSAFEN.Client.Core.Settings;
  using DataUnitPath = DorbeVex.Client.Library.Core.DataUnitPath;

  /// <summary>
  /// The recovery methods of the API (missing from the class body): the account's recovery index
  /// is refreshed from the server, read per system, file and version, and chosen items are
  /// recovered through the client's recovery runner. Written from IOnlineRecoveryApi.
  /// </summary>
  public partial class OnlineRecoveryApi
  {
    public ResultCode RefreshRecoveryCache()
    {
      if (!Authentificated)
      {
        log.Info("RefreshRecoveryCache() = ResultCode.UserNotAuthenticated");
        return ResultCode.UserNotAuthenticated;
      }

      try
      {
        var service = RecoveryService.Get(Account);
        service.StartRefresh().Wait();
        return service.IsRefreshingFailed ? ResultCode.RefreshRecoveryDataNeverSuccessfulFinished : ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "RefreshRecoveryCache() = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }
    }

    public ResultCode GetSystems(out string[] systemsList)
    {
      systemsList = null;
      if (!Authentificated)
        return ResultCode.UserNotAuthenticated;

      try
      {
        var systems = Store(null).GetSystems();
        if (systems.Length == 0)
          return ResultCode.NoBackupsWerePerformed;

        systemsList = systems.Select(system => system.Name).ToArray();
        return ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "GetSystems() = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }
    }

    public ResultCode GetRecoveryItemsForSystem(string systemName, bool useFilter, out string[] recoveryItemList, OnlineRecoveryProperties properties)
    {
      recoveryItemList = null;
      if (!Authentificated)
        return ResultCode.UserNotAuthenticated;
      if (string.IsNullOrEmpty(systemName) || useFilter && properties == null)
        return ResultCode.InvalidInputParameters;

      try
      {
        // Condition filters the file names; BackupDate takes the backup set as it was on that date.
        var filter = useFilter
          ? new RecoveryStoreFilter(properties.Condition, 0, long.MaxValue, DateTime.MinValue,
                                    properties.BackupDate == default(DateTime) ? DateTime.MaxValue : properties.BackupDate)
          : null;
        var system = Store(filter).GetSystems(true).FirstOrDefault(item => item.Name.Equals(systemName, StringComparison.OrdinalIgnoreCase));
        if (system == null)
          return ResultCode.NoBackupsWerePerformed;

        recoveryItemList = Files(system).Select(file => file.Path()).ToArray();
        return ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "GetRecoveryItemsForSystem() = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }
    }

    public ResultCode GetFileVersionInfo(string filePath, string systemName, out FileVersion[] fileVersions)
    {
      fileVersions = null;
      if (!Authentificated)
        return ResultCode.UserNotAuthenticated;

      try
      {
        var file = Find(Store(null).GetSystems(), systemName, filePath);
        if (file == null || file.IsContainer)
          return ResultCode.FileNotExist;

        fileVersions = file.Versions()
                           .Select(version => new FileVersion { FileVersionID = (int)version.FileIdNum, VersionDate = version.DateTime, Size = version.Size })
                           .ToArray();
        return ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "GetFileVersionInfo() = ResultCode.UnexpectedError");
        return ResultCode.UnexpectedError;
      }
    }

    public ResultCode RecoverFilesOrFolders(RecoveryFileInfo[] filesList, string[] foldersList, string recoveryPath, bool includeOriginalPath)
    {
      if (!Authentificated)
        return ResultCode.UserNotAuthenticated;
      if (string.IsNullOrEmpty(recoveryPath) || (filesList == null || filesList.Length == 0) && (foldersList == null || foldersList.Length == 0))
        return ResultCode.InvalidInputParameters;

      try
      {
        var systems = Store(null).GetSystems();
        var units = new List<DataUnit>();
        foreach (var item in filesList ?? new RecoveryFileInfo[0])
        {
          var file = Find(systems, item.SystemName, item.FilePath);
          if (file == null || file.IsContainer)
            return ResultCode.FileNotExist;
          var version = file.Versions().FirstOrDefault(v => v.FileIdNum == item.FileVersionID);
          if (version != null)
            file.CurrentVersion = version;
          units.Add(file);
        }

        foreach (var folderPath in foldersList ?? new string[0])
        {
          var folder = Find(systems, null, folderPath);
          if (folder == null || !folder.IsContainer)
            return ResultCode.FolderNotExist;
          units.Add(folder);
        }

        var context = new RecoveryContext(units, Account, recoveryPath, units.Sum(unit => unit.Size), includeOriginalPath);
        var runner = new RecoveryRunner(context, () => null, path => OverrideAction.Override);
        using (var done = new ManualResetEvent(false))
        {
          runner.Completed += (sender, progress) => done.Set();
          runner.Run();
          done.WaitOne();
        }

        if (!string.IsNullOrEmpty(runner.FinalError))
        {
          OnRecoveryError(RecoveryErrorType.General, runner.FinalError);
          return ResultCode.UnexpectedError;
        }

        return ResultCode.Success;
      }
      catch (Exception error)
      {
        log.Error(error, "RecoverFilesOrFolders() = ResultCode.UnexpectedError");
        OnRecoveryError(RecoveryErrorType.General, error.Message);
        return ResultCode.UnexpectedError;
      }
    }

    private RecoveryStore Store(RecoveryStoreFilter filter)
    {
      var factory = new SqliteDatabaseFactory(ApplicationSettings.CommonApplicationDataFolder, Account.Login);
      return new RecoveryStore(factory.NewRecoverDatabase(), filter);
    }

    private static IEnumerable<DataUnit> Files(DataUnit unit)
    {
      if (!unit.IsContainer)
        return new[] { unit };
      return ((ContainerDataUnit)unit).Children(false).SelectMany(Files);
    }

    /// <summary>
    /// The path names the system first unless systemName is given.
    /// </summary>
    private static DataUnit Find(DataUnit[] systems, string systemName, string path)
    {
      var parts = path.Split(DataUnitPath.Separator, StringSplitOptions.RemoveEmptyEntries).ToList();
      if (!string.IsNullOrEmpty(systemName))
        parts.Insert(0, systemName);
      if (parts.Count == 0)
        return null;

      DataUnit unit = systems.FirstOrDefault(system => system.Name.Equals(parts[0], StringComparison.OrdinalIgnoreCase));
      for (int i = 1; i < parts.Count && unit != null; i++)
      {
        if (unit.IsContainer)
          ((ContainerDataUnit)unit).Children(false);
        unit = unit[parts[i]];
      }

      return unit;
    }
  }
}
