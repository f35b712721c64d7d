/*
 * Wraps an underlying failure in an exception with one fixed message.
 */
using System;

namespace VALSAFEN.Integration.BrivoNor
{
    internal class ComputeHashException : Exception
    {
        /// <summary>
        /// The original error is kept only as InnerException.
        /// </summary>
        public ComputeHashException(Exception innerException) : base(@"BrivoNor компьютер не найден!", innerException)
        {
        }
    }
}
