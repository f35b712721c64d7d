using System;

namespace VALSAFEN.Client.Core.Recovery.Queue
{
    /// <summary>
    /// Lifecycle callbacks for a queued operation.
    /// </summary>
    public interface IOperationProgress
    {
        void OperationMainWillStart(BaseOperation op);

        void OperationMainDidMakeProgress(BaseOperation op, long current, long total);

        /// <summary>
        /// e is null when the operation finished without an error.
        /// </summary>
        void OperationMainDidFinish(BaseOperation op, Exception e);
    }
}
