/*
 * Defines the shared shell of a queued operation: a process-wide unique ID, a cancellation token
 * fixed at construction, an owning queue and progress sink, and two events that subclasses raise
 * through OnExecuting and OnCompleted. Subclasses supply the work in Main and report state and
 * failure counts through the abstract members.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
  public abstract class BaseOperation
  {
    /// <summary>
    /// Shared by all instances. Interlocked.Increment keeps IDs unique across threads, and the
    /// first ID handed out is 1.
    /// </summary>
    private static long operationIDSeed = 0;
    private CancellationToken cancellationToken;

    public long OperationID { get { return operationID; } }
    public OperationQueue Queue { get; set; }
    public String OperationName { get; set; }
    public IOperationProgress OperationProgress { get; set; }

    protected System.Exception failDetails;

    public abstract void Main();

    public abstract Boolean IsExecuting();
    public abstract Boolean IsCompleted();

    public abstract Int32 NumOfFaliedOperations();
    public abstract int NumOfSucceededOperations();
    public abstract Boolean IsFailed();
    public abstract List<FileOperationFailDetails> AllFails();

    public event Action<BaseOperation, Boolean> OperationExecuting;
    public event Action<BaseOperation, Boolean> OperationCompleted;

    public BaseOperation(CancellationToken cToken)
    {
      // Field initializers run before the constructor body, so OperationID already holds its
      // assigned value here, e.g. "Operation #7". Subclasses overwrite the name afterwards.
      OperationName = String.Format("Operation #{0}", OperationID);
      cancellationToken = cToken;
    }

    public Boolean IsCancelled() { return cancellationToken.IsCancellationRequested; }
    public CancellationToken CancellationToken { get { return cancellationToken; } }
    public System.Exception FailDetails { get { return failDetails; } }

    private long operationID = Interlocked.Increment(ref operationIDSeed);

    protected void OnExecuting(Boolean flag)
    {
      // Copying the delegate first means a handler removed on another thread between the check and
      // the call cannot leave a null invocation.
      var hd = OperationExecuting;
      if (hd != null)
        hd(this, flag);
    }

    protected void OnCompleted(Boolean flag)
    {
      var hd = OperationCompleted;
      if (hd != null)
        hd(this, flag);
    }

    public virtual string GetOperationInfo()
    {
      return OperationName;
    }
  }
}
