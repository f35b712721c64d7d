/*
 * Holds the state that file and folder recoveries share: the system name, the server path, the
 * local save path, the server and account objects used to query backups, and an optional map from
 * file ID to a chosen version ID. Subclasses set the execution and completion flags while holding
 * lockObj. The settable resolver, processor and Secret are copied from each parent operation to
 * its children.
 */
using System;
using VALSAFEN.Client.Core.Web;
using VALSAFEN.Client.Core.Engines.Recovery;
using System.Collections.Generic;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
  public abstract class BaseRecoverOperation : BaseOperation
  {
    protected readonly IInfiniscaleServer pelnotia;
    protected readonly IRecoverServer recoveryServer;
    protected readonly IInfiniscaleAccount account;
    /// <summary>
    /// May be null, since it is the only constructor argument not checked. Version lookup treats
    /// null as no preference.
    /// </summary>
    protected readonly Dictionary<long, long> fileIDFileVersionID;

    protected bool isExecuting;
    protected bool isCompleted;
    private readonly String systemName;
    private readonly String serverPath;
    private readonly String savePath;

    public IOverrideFileResolver OverrideFileResolver { get; set; }
    public IRecoveryProcessor RecoveryProcessor { get; set; }

    /// <summary>
    /// Guards isExecuting, isCompleted and the subclass counters. Events raised by subclasses fire
    /// while this lock is held.
    /// </summary>
    protected object lockObj = new object();

    public BaseRecoverOperation(System.Threading.CancellationToken cToken, String systemName, String serverPath, String savePath, IInfiniscaleServer pelnotia, IRecoverServer recovery, IInfiniscaleAccount account, Dictionary<long, long> fileIDFileVersionID)
      : base(cToken)
    {
      if (systemName == null)
        throw new ArgumentNullException("systemName");
      if (serverPath == null)
        throw new ArgumentNullException("serverPath");
      if (savePath == null)
        throw new ArgumentNullException("savePath");
      if (pelnotia == null)
        throw new ArgumentNullException("pelnotia");
      if (recovery == null)
        throw new ArgumentNullException("recovery");
      if (account == null)
        throw new ArgumentNullException("account");

      this.systemName = systemName;
      this.serverPath = serverPath;
      this.savePath = savePath;
      this.pelnotia = pelnotia;
      this.recoveryServer = recovery;
      this.account = account;
      this.fileIDFileVersionID = fileIDFileVersionID;
    }

    public String SystemName { get { return systemName; } }
    public String ServerPath { get { return serverPath; } }
    public String SavePath { get { return savePath; } }
    public System.Security.SecureString Secret { get; set; }

    public override bool IsExecuting()
    {
      return isExecuting;
    }

    public override bool IsCompleted()
    {
      return isCompleted;
    }
  }
}
