namespace VALSAFEN.Client.Core
{
    /// <summary>
    /// Provides user cancellation support
    /// </summary>
    public interface ICancellation
    {
        /// <summary>
        /// Is cancelled by user
        /// </summary>
        /// <returns></returns>
        bool IsCanceled();

        /// <summary>
        /// Throws <see cref="System.OperationCanceledException"/> if cancel is requested.
        /// </summary>
        void ThrowIfCancellationRequested();
    }
}
