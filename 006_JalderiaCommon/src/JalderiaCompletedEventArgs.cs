using System;

namespace Jalderia.Common
{
    /// <summary>
    ///     Event arguments of a completed asynchronous operation.
    /// </summary>
    public class JalderiaCompletedEventArgs
    {
        /// <summary>
        ///     Indicates whether the asynchronous operation was canceled.
        /// </summary>
        public readonly bool Cancelled;

        /// <summary>
        /// Occurred error
        /// </summary>
        public readonly Exception Error;

        /// <summary>
        ///     Initializes a new instance of the <see cref="JalderiaCompletedEventArgs" /> class.
        /// </summary>
        /// <param name="cancelled">Sets whether the asynchronous operation was canceled.</param>
        /// <param name="error">Occurred error.</param>
        public JalderiaCompletedEventArgs(bool cancelled, Exception error)
        {
            // Cancelled and Error are independent, so both can be set at once.
            Cancelled = cancelled;
            Error = error;
        }
    }
}
