/*
 * Defines a serializable exception, derived from VALSAFENException, whose only public constructor
 * always supplies the fixed message "Smart Scanner Terminating".
 */
using System;
using VALSAFEN.SharedEverywhere.Exceptions;
using VALSAFEN.Client.Core.Exceptions;

namespace VALSAFEN.Client.Core.Engines.Backup.SmartScanner
{
    [Serializable]
    public class TerminateScanningException : VALSAFENException
    {
        public TerminateScanningException() : base("Smart Scanner Terminating")
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data by handing it all to the base constructor.
        /// </summary>
        protected TerminateScanningException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
