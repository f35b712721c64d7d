using System;
using Rmb2.Interop.PublicTypes.InteropEnums;

namespace Rmb2.Interop.InternalTypes
{
    /// <summary>
    /// Managed representation of a native structure
    /// Rmb2WimProcessCallbacks_NativeCompatible
    /// </summary>
    internal class WimProcessCallbacks
    {
        /// <summary>
        /// Creates a new instance of this class
        /// </summary>
        internal WimProcessCallbacks()
        {
        }

        /// <summary>
        /// Instantiates a new instance of this class using native structure
        /// of type Rmb2WimProcessCallbacks_NativeCompatible as source
        /// </summary>
        /// <param name="s">Native structure</param>
        internal WimProcessCallbacks(Rmb2WimProcessCallbacks_NativeCompatible s)
        {
            // Only the delegate references are copied, so the callbacks are the same objects the
            // native structure holds.
            this.CurrentProgressCallback = s.Progress;
            this.BeginOperationCallback = s.BeginOperation;
            this.ProgressMessageCallback = s.Message;
        }

        /// <summary>
        /// Returns this object as native structure of type Rmb2WimProcessCallbacks_NativeCompatible
        /// </summary>
        /// <returns></returns>
        internal Rmb2WimProcessCallbacks_NativeCompatible GetNativeCopy()
        {
            // The native side keeps only the delegate references, so the caller has to keep this
            // object, or the delegates, alive for as long as native code can invoke them.
            Rmb2WimProcessCallbacks_NativeCompatible copy = new Rmb2WimProcessCallbacks_NativeCompatible()
            {
                Message = this.ProgressMessageCallback,
                BeginOperation = this.BeginOperationCallback,
                Progress = this.CurrentProgressCallback
            };

            return copy;
        }

        /// <summary>
        /// Callback for WIMExtract progress reporting
        /// </summary>
        internal WimProcessCallbackProgress CurrentProgressCallback { get; set; }

        /// <summary>
        /// Callback for WIMExtract begin reporting
        /// </summary>
        internal WimProcessCallbackBeginOperation BeginOperationCallback { get; set; }

        /// <summary>
        /// Callback for WIMExtract message reporting
        /// </summary>
        internal WimProcessCallbackMessage ProgressMessageCallback { get; set; }
    }
}
