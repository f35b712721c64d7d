/*
 * Runs operations on thread-pool tasks with at most a fixed number in flight. Waiting operations
 * are picked in ascending ID order, so the earliest constructed runs first whatever order they
 * were added in. Each finished task removes its operation from the in-progress list, reports to
 * the operation's progress sink and then pulls more work, so the queue drains itself without a
 * dedicated thread. Both lists are touched only under lockObj.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System;
using System.Threading.Tasks;
using Operations;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
  public class OperationQueue
  {
    private static readonly ILog Log = Context.I.LogManager.GetLog<OperationQueue>();

    private SortedList<long, BaseOperation> waitingOperations = new SortedList<long, BaseOperation>();
    private SortedList<long, BaseOperation> operationsInProgress;
    private int maxConcurrentOpsNum;
    private object lockObj = new object();

    public OperationQueue(int maxConcurrentOpsNum = 2)
    {
      // Zero or negative limits fall back to 2, e.g. new OperationQueue(0) runs two at once.
      this.maxConcurrentOpsNum = maxConcurrentOpsNum > 0 ? maxConcurrentOpsNum : 2;
      operationsInProgress = new SortedList<long, BaseOperation>(this.maxConcurrentOpsNum);
    }

    public bool IsIdle()
    {
      lock (lockObj)
      {
        return operationsInProgress.Count == 0 && waitingOperations.Count == 0;
      }
    }

    public void AddOperation(BaseOperation operation)
    {

      if (operation == null)
        throw new ArgumentNullException("operation");

      lock (lockObj)
      {
        if (operation.Queue != null && operation.Queue != this)
          throw new ArgumentException("Cannot process operation from different queue");

        operation.Queue = this;

        // Re-adding an operation that is already waiting or running is ignored, so an ID appears
        // at most once across both lists.
        if (waitingOperations.ContainsKey(operation.OperationID) || operationsInProgress.ContainsKey(operation.OperationID))
          return;

        waitingOperations.Add(operation.OperationID, operation);
      }

      // Called outside the lock. It takes the lock itself and only schedules tasks, so the caller
      // is never blocked by operation work.
      StartNextOperationIfNeeded();
    }

    private void StartNextOperationIfNeeded()
    {
      List<BaseOperation> operationsList = new List<BaseOperation>(maxConcurrentOpsNum);

      lock (lockObj)
      {
        while (true)
        {
          if (operationsInProgress.Count >= maxConcurrentOpsNum)
            break;
          if (waitingOperations.Count == 0)
            break;

          long opID = waitingOperations.Keys[0];
          BaseOperation op = waitingOperations[opID];

          waitingOperations.Remove(opID);

          // Cancelled operations are dropped without being started. Their completion comes from
          // their own cancellation callbacks.
          if (op.IsCancelled())
            continue;

          operationsList.Add(op);
          operationsInProgress.Add(opID, op);
        }
      }

      // Captured on the calling thread and reassigned inside each task, so Main runs under the
      // same ambient operation.
      Operation parentOp = Operation.Current;

      foreach (BaseOperation op in operationsList)
      {
        // If the token is already cancelled at scheduling, the body does not run. The continuation
        // below still runs and reports the cancellation exception.
        Task.Factory.StartNew(() =>
        {
          Operation.Current = parentOp;
          CultureKeeper.ApplyCulture();
          var progress = op.OperationProgress;
          if (progress != null)
            progress.OperationMainWillStart(op);
          op.Main();
        }, op.CancellationToken)
        .ContinueWith((t) =>
        {
          Exception finishErr = null;
          try
          {
            t.Wait();
          }
          catch (Exception e)
          {
            // t.Wait rethrows the task's fault wrapped in an AggregateException. Only the first
            // inner exception is passed to the progress sink.
            if (e is AggregateException)
              finishErr = (e as AggregateException).InnerExceptions[0];
            else
              finishErr = e;

            Log.Error(e, "Operation {0} finished with error.", op.GetOperationInfo());
          }
          finally
          {
            lock (lockObj)
            {
              operationsInProgress.Remove(op.OperationID);
            }

            var progress = op.OperationProgress;
            if (progress != null)
              progress.OperationMainDidFinish(op, finishErr);

            // The slot is freed before this call, so the next waiting operation can take it.
            StartNextOperationIfNeeded();
          }
        });
      }
    }
  }
}
