/*
 * Recovers one backed-up file. Main looks up the file's versions, picks one, asks the server for
 * download metadata and hands the result to RecoveryProcessor, retrying a limited set of transient
 * failures up to three times per stage. When a cutoff date is given, the choice is the latest
 * version on or before it. Otherwise the file-to-version map decides, and failing that, the first
 * listed version. Success, failure or cancellation all end in SetCompletedUnsafe, which raises
 * OperationCompleted once so a parent folder can tally the result. Any failure is kept in
 * failDetails and surfaced through IsFailed and AllFails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security;
using System.Threading;
using Operations.Logger;
using VALSAFEN.Client.Core.Engines.Domain;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using System.IO;
using System.Security.Cryptography;
using VALSAFEN.Client.Core.Properties;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
  public class RecoverFileOperation : BaseRecoverOperation, IRecoveryProgress
  {
    private static readonly ILog Log = Context.I.LogManager.GetLog<RecoverFileOperation>();
    private readonly long fileID;
    private readonly DateTime? _maxVersionOfFile;
    /// <summary>
    /// Set when Main ends without download info. The operation then counts as neither succeeded nor
    /// failed.
    /// </summary>
    private bool _fileIsNotFound = false;

    /// <summary>
    /// Applies separately to the metadata loop and to the recovery loop.
    /// </summary>
    private static readonly int maxDownloadAttempts = 3;

    public RecoverFileOperation(CancellationToken cToken, long fileID, String systemName, String serverPath,
        String savePath, IInfiniscaleServer pelnotia, IRecoverServer recovery, IInfiniscaleAccount account,
        Dictionary<long, long> fileIDFileVersionID, DateTime? maxVersionOfFile)
        : base(cToken, systemName, serverPath, savePath, pelnotia, recovery, account, fileIDFileVersionID)
    {
      _maxVersionOfFile = maxVersionOfFile;
      this.fileID = fileID;
      OperationName = Resources.RecoverFileOperation_RecoverFileOperation_Recover_File;
      // Register runs the callback at once if the token is already cancelled. Such an operation is
      // complete before it starts, and Main returns immediately.
      CancellationToken.Register(() =>
      {
        lock (lockObj)
        {
          SetCompletedUnsafe();
        }
      });
    }

    /// <summary>
    /// Forwards processor progress to the sink; info is not used.
    /// </summary>
    public void OnProgressRecovery(RecoveryDownloadInfo info, long current, long total)
    {
      var pr = OperationProgress;
      if (pr != null)
        pr.OperationMainDidMakeProgress(this, current, total);
    }

    public override void Main()
    {
      lock (lockObj)
      {
        // A second call, or a call after cancellation already completed the operation, does
        // nothing.
        if (isExecuting || isCompleted)
          return;

        isExecuting = true;
        OnExecuting(isExecuting);
      }

      try
      {
        int num = 0;
        RecoveryDownloadInfo info = null;

        while (!CancellationToken.IsCancellationRequested)
        {
          try
          {
            info = GetDownloadInfo();
            break;
          }
          catch (Exception e)
          {
            // Retried after a 200 ms pause: WebException other than ConnectFailure, IOException
            // and TimeoutException. Anything else, including a refused connection, fails at once.
            // After the first failure num is 1 and the log reports 2 more tries; the third failure
            // throws.
            if (e is WebException && (e as WebException).Status != WebExceptionStatus.ConnectFailure
              || e is IOException || e is TimeoutException)
            {
              Thread.Sleep(200);
              num++;
              if (num >= maxDownloadAttempts)
              {
                Log.Error(e, "Failed to get recovery info after {0} attempt(s).", num);
                RecoveryFileException recoveryFileException = new RecoveryFileException(String.Format("Failed to get recovery info for file with id [{0}] after {1} attempt(s). See log file for details.", fileID, num), e);
                failDetails = recoveryFileException;
                throw recoveryFileException;
              }
              Log.Warn(e, "Failed to get recovery info for file with id [{0}]. Will retry {1} more time(s).", fileID, maxDownloadAttempts - num);
              continue;
            }
            Log.Error(e, "Failed to get recovery info for file with id [{0}].", fileID);
            var ex = new RecoveryFileException(String.Format("Failed to get recovery info for file with id [{0}]. See log file for details.", fileID), e);
            failDetails = ex;
            throw ex;
          }
        }

        // Null both when GetDownloadInfo found no matching version and when cancellation ended the
        // loop before a result.
        if (info == null)
        {
          _fileIsNotFound = true;
          return;
        }

        int attempt = 0;
        while (!CancellationToken.IsCancellationRequested)
        {
          try
          {
            // An OperationCanceledException from here or from RecoverFile falls into the general
            // catch below and is recorded as a failure.
            CancellationToken.ThrowIfCancellationRequested();
            RecoveryProcessor.RecoverFile(Secret, info, CancellationToken, OverrideFileResolver, this);
            break;
          }
          catch (CryptographicException e)
          {
            attempt++;
            if (attempt >= maxDownloadAttempts)
            {
              Log.Error(e, "Failed to recover file {0} after {1} attmpts.", info.ServerPath, attempt);
              var ex = new RecoveryFileException(String.Format(Resources.RecoverFileOperation_Failed_to_recover__0___File_is_missing_or_corrupted_, info.ServerPath), e);
              failDetails = ex;
              throw ex;
            }
            Log.Warn("Failed to recover file {0}. Will retry {1} more time(s).", info.ServerPath, maxDownloadAttempts - attempt);
          }
          catch (Exception e)
          {
            Log.Error(e, "Failed to recover file {0}.", info.ServerPath);
            var ex = new RecoveryFileException(String.Format(Resources.RecoverFileOperation_Error_occured_while_recovering_file__0___See_log_file_for_details_, info.ServerPath), e);
            failDetails = ex;
            throw ex;
          }
        }
      }
      finally
      {
        // Runs on every exit, including the early not-found return and thrown failures, so the
        // parent always sees completion.
        lock (lockObj)
        {
          SetCompletedUnsafe();
        }
      }
    }

    public override Boolean IsFailed()
    {
      return failDetails != null;
    }
    public override int NumOfFaliedOperations()
    {
      return IsFailed() ? 1 : 0;
    }

    /// <summary>
    /// Callers hold lockObj, so handlers run inside this lock. Events fire only on state changes,
    /// so whichever of Main's finally and the cancellation callback comes second raises nothing.
    /// </summary>
    private void SetCompletedUnsafe()
    {
      var wasExecuting = isExecuting;
      var wasCompleted = isCompleted;

      isExecuting = false;
      isCompleted = true;

      if (wasExecuting)
        OnExecuting(isExecuting);
      if (!wasCompleted)
        OnCompleted(isCompleted);
    }

    private RecoveryDownloadInfo GetDownloadInfo()
    {
      var versions = recoveryServer.GetFileVersions(account.BackupServerName, fileID, CancellationToken);
      if (!versions.Any())
        return null;

      FileVersion version = null;
      // Only the date part of each version is compared with the cutoff. Versions at the 5th 14:00
      // and the 7th 09:00 with a cutoff of the 6th at midnight give the 5th. A cutoff of the 4th
      // gives null, and the file is treated as not found.
      if (_maxVersionOfFile != null)
      {
        version = (from it in versions
                   orderby it.VersionDate descending
                   where it.VersionDate.Date <= _maxVersionOfFile.Value
                   select it).FirstOrDefault();
        if (version == null)
        {
          return null;
        }
      }
      else
      {
        // Falls back to versions[0] whenever GetVersion returns null, including when a mapped
        // version ID is not in the list.
        version = GetVersion(versions) ?? versions[0];
      }
      long filelistid = version.FileListID;
      long deltaId = version.DeltaDetailsID;
      // A zero delta ID becomes -1, and only positive IDs get the DELT prefix. File list 12 with
      // delta 0 gives FDLIST12?-1; with delta 34 it gives FDLIST12?DELT34.
      if (deltaId == 0)
      {
        deltaId = -1L;
      }
      String deltaURLPortion = String.Format(deltaId > 0 ? "DELT{0}" : "{0}", deltaId);
      String urlPath = String.Format("FDLIST{0}?{1}", filelistid, deltaURLPortion);

      // One path is sent, so only the first returned record is used.
      Contracts.BackupServer.RDSS.Recovery recovery = recoveryServer.GetMetadataAboutFilesToRecover(new String[] { urlPath }, CancellationToken)[0];
      RecoveryAdditionalInfo[] additionalInfo = Array.ConvertAll<Contracts.BackupServer.RDSS._RecoveryInfo, RecoveryAdditionalInfo>(recovery.AdditionalInfo, input =>
      {
        String url = String.Format("{0}?rand2={1}&rand3={2}", recovery.DownLoadPath, input.VListPK, input.DeltaPK);
        // Lowercased, so .AEC matches too. These two extensions take ECB_128 whatever the account
        // security type. Otherwise UltrasafeMax accounts get CBC_256 and all others get ECB_256.
        String extension = Path.GetExtension(input.ServerFileName).ToLower();
        var mode = AESCipherMode.ECB_256;
        if (extension.Equals(".aec") || extension.Equals(".xceedenc"))
        {
          mode = AESCipherMode.ECB_128;
        }
        else if (account.SecurityType == SecurityType.UltrasafeMax)
        {
          mode = AESCipherMode.CBC_256;
        }
        return new RecoveryAdditionalInfo(url, mode);
      });
      // The first entry is the base file. A second entry, when present, is its delta.
      RecoveryAdditionalInfo basicInfo = additionalInfo[0];
      RecoveryAdditionalInfo deltaInfo = additionalInfo.Length > 1 ? additionalInfo[1] : null;

      // version.Size is multiplied by 1024, so 5 becomes 5120. The second argument joins the
      // system name and the server path with a backslash.
      return new RecoveryDownloadInfo(SavePath, SystemName + '\\' + ServerPath, version.Size * 1024L, basicInfo, deltaInfo);
    }

    private FileVersion GetVersion(FileVersion[] versions)
    {
      // Null here makes GetDownloadInfo fall back to versions[0].
      if (fileIDFileVersionID == null || versions == null || !versions.Any())
      {
        return null;
      }

      long versionID = 0;
      if (!fileIDFileVersionID.TryGetValue(fileID, out versionID))
      {
        // A file absent from the map takes the first listed version.
        return versions[0];
      }

      return versions.FirstOrDefault(it => it.FileVersionID == versionID);
    }

    private FileVersion GetVersionByDate(FileVersion[] versions)
    {
      // Unlike the cutoff filter in GetDownloadInfo, this compares full timestamps. With no
      // cutoff, the lifted comparison is false and the result is null.
      return (from it in versions
              orderby it.VersionDate descending
              where it.VersionDate <= _maxVersionOfFile
              select it).FirstOrDefault();
    }

    public override string GetOperationInfo()
    {
      return ServerPath;
    }

    /// <summary>
    /// Returns a new list on each call, holding one entry when the operation failed.
    /// </summary>
    public override List<FileOperationFailDetails> AllFails()
    {
      return IsFailed() ? new List<FileOperationFailDetails>(1) { new FileOperationFailDetails(ServerPath, FailDetails) } : new List<FileOperationFailDetails>(1);
    }

    public override int NumOfSucceededOperations()
    {
      // Returns 1 only once the operation is completed, has not failed and found a version.
      return !_fileIsNotFound && isCompleted && !IsFailed() ? 1 : 0;
    }
  }
}
