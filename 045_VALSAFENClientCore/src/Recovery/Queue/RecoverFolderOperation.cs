/*
 * Recovers a server folder by listing its entries once and enqueuing one child operation per file
 * or subfolder on the same queue, rather than recursing inside Main. Each child inherits the
 * token, secret, resolver, processor and progress sink, and reports back through
 * OperationCompleted. The folder counts failures and successes and completes only when every child
 * has, so totals roll up level by level.
 */
using System;
using System.Collections.Generic;
using VALSAFEN.Client.Core.Web;
using System.Linq;
using VALSAFEN.Client.Core.Domain;
using VALSAFEN.Client.Core.Properties;
using System.IO;
using VALSAFEN.Contracts.BackupServer.FMS.BackupDataService;
using System.Globalization;
using FileInfo = VALSAFEN.Contracts.BackupServer.FMS.BackupDataService.FileInfo;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
  public class RecoverFolderOperation : BaseRecoverOperation
  {
    private int numOfFailedOperations;
    private int numOfSucceededOerations;
    private List<BaseRecoverOperation> subOperations = new List<BaseRecoverOperation>();
    private List<FileOperationFailDetails> allFails = new List<FileOperationFailDetails>();
    private readonly DateTime? _maxVersionOfFile;

    public RecoverFolderOperation(System.Threading.CancellationToken cToken, String systemName, String serverPath,
        String savePath, IInfiniscaleServer pelnotia, IRecoverServer recovery, IInfiniscaleAccount account, Dictionary<long, long> fileIDFileVersionID, DateTime? maxVersionOfFile)
        : base(cToken, systemName, serverPath, savePath, pelnotia, recovery, account, fileIDFileVersionID)
    {
      _maxVersionOfFile = maxVersionOfFile;
      OperationName = Resources.RecoverFolderOperation_Retrieve_Folder_Contents;
      // Register fires at once for an already-cancelled token. With no children yet, the check
      // then completes the folder immediately.
      CancellationToken.Register(() =>
      {
        lock (lockObj)
        {
          CheckIsCompletedUnsafe();
        }
      });
    }

    public override void Main()
    {
      lock (lockObj)
      {
        if (isExecuting || isCompleted)
          return;

        isExecuting = true;
        OnExecuting(isExecuting);
      }

      try
      {
        CancellationToken.ThrowIfCancellationRequested();

        // Entries with empty names are dropped at the root level, and names made only of dots are
        // dropped at every level.
        FileInfo[] accountFilesAndFolders = recoveryServer.GetAccountFilesAndFolders(account.BackupServerName, SystemName, ServerPath, default(SortField), default(SortDirection), CancellationToken).
          Where(theFi => !(ServerPath == "" && theFi.Name == "")).
          Where(theFi => !IsDotSegment(theFi.Name)).
          ToArray();

        CancellationToken.ThrowIfCancellationRequested();

        // Files sort before folders, then by culture-sensitive String.Compare on the name.
        Array.Sort(accountFilesAndFolders, (fi1, fi2) =>
        {
          if (fi1.Type != fi2.Type)
            return fi1.Type == FileItemType.File ? -1 : 1;
          return String.Compare(fi1.Name, fi2.Name);
        });

        String separator = Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture);

        BaseRecoverOperation[] subOps = Array.ConvertAll(accountFilesAndFolders, fi =>
        {
          // Server paths always use a backslash. "Docs" plus "a.txt" gives "Docs\a.txt", and an
          // empty parent gives just "a.txt".
          String serverFullPath = ServerPath;
          if (serverFullPath.Length != 0 && !serverFullPath.EndsWith("\\"))
            serverFullPath += "\\";
          serverFullPath += fi.Name;

          // The local path uses the platform separator and a name with slashes removed, so a
          // server name cannot add extra directory levels locally.
          String savePath = SavePath;
          if (savePath.Length != 0 && !savePath.EndsWith(separator))
            savePath += separator;
          savePath += LocalName(fi.Name);

          if (fi.Type == FileItemType.File)
          {
            return (BaseRecoverOperation)new RecoverFileOperation(CancellationToken, fi.FileID, SystemName, serverFullPath, savePath, pelnotia, recoveryServer, account, fileIDFileVersionID, _maxVersionOfFile);
          }
          return new RecoverFolderOperation(CancellationToken, SystemName, serverFullPath, savePath, pelnotia, recoveryServer, account, fileIDFileVersionID, _maxVersionOfFile);
        });

        CancellationToken.ThrowIfCancellationRequested();

        // The lock is held while children are enqueued. A child that finishes at once blocks in
        // OnSuboperationFinished until every child is registered, so the folder cannot complete on
        // a partial list.
        lock (lockObj)
        {
          subOperations.Capacity += subOps.Length;
          foreach (var op in subOps)
          {
            op.Secret = Secret;
            op.OverrideFileResolver = OverrideFileResolver;
            op.OperationProgress = OperationProgress;
            op.RecoveryProcessor = RecoveryProcessor;
            op.OperationCompleted += OnSuboperationFinished;
            // Queue is the queue this folder was added through. AddOperation may start the child
            // immediately.
            Queue.AddOperation(op);
            subOperations.Add(op);
          }
        }
      }
      finally
      {
        lock (lockObj)
        {
          // Usually returns early because children are still running; the last child's handler
          // then completes the folder. If listing threw or found no entries, the list is empty and
          // the folder completes here.
          CheckIsCompletedUnsafe();
        }
      }
    }

    private static String LocalName(String name)
    {
      // Removes both slash kinds, e.g. "a\b/c" becomes "abc".
      return name.Replace("\\", "").Replace("/", "");
    }

    private static bool IsDotSegment(String name)
    {
      String n = LocalName(name ?? "").Trim(' ');
      // True for names like ".", ".." or " .. ". False for empty names and for "a.", since a
      // letter remains.
      return n.Length > 0 && n.Trim('.', ' ').Length == 0;
    }

    public override Int32 NumOfFaliedOperations()
    {
      return numOfFailedOperations;
    }

    public override Boolean IsFailed()
    {
      return numOfFailedOperations > 0;
    }

    /// <summary>
    /// Callers hold lockObj. Handlers are removed only once all children are complete, and events
    /// fire only on transitions, so later calls change nothing.
    /// </summary>
    private void CheckIsCompletedUnsafe()
    {
      foreach (var op in subOperations)
      {
        if (!op.IsCompleted())
          return;
      }

      foreach (var op in subOperations)
      {
        op.OperationCompleted -= OnSuboperationFinished;
      }

      // IsFailed reads the counter rather than this field. With one failed child out of three, the
      // message is formatted with 1.
      failDetails = new RecoveryException(String.Format(Resources.CheckIsCompletedUnsafe_Failed_to_recover__0__file_s__, numOfFailedOperations));
      var wasExecuting = isExecuting;
      var wasCompleted = isCompleted;

      isExecuting = false;
      isCompleted = true;

      if (wasExecuting)
        OnExecuting(isExecuting);
      if (!wasCompleted)
        OnCompleted(isCompleted);
    }

    private void OnSuboperationFinished(BaseOperation op, Boolean flag)
    {
      lock (lockObj)
      {
        // A child reporting any failure adds only its failed count; its succeeded count is added
        // only when it has no failures. A subfolder with 2 failed and 5 succeeded files adds 2
        // here and 0 to successes.
        if (op.IsFailed())
          numOfFailedOperations += op.NumOfFaliedOperations();
        else
          numOfSucceededOerations += op.NumOfSucceededOperations();
        allFails.AddRange(op.AllFails());
        CheckIsCompletedUnsafe();
      }
    }

    public override string GetOperationInfo()
    {
      // Reports the system name, not the folder path.
      return SystemName;
    }

    public override List<FileOperationFailDetails> AllFails()
    {
      // Returns the live list, which keeps growing while children finish.
      return allFails;
    }

    public override int NumOfSucceededOperations()
    {
      return numOfSucceededOerations;
    }
  }
}
