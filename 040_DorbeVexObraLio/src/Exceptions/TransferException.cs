/*
 * Exception types for transfers. FromWebResponse turns a failed web response into a warning, IO or
 * plain TransferException from two base64-encoded UTF-8 headers, falling back to a fixed message
 * when no error text is present.
 */
using System;
using System.Net;
using System.Text;
using VALSAFEN.Client.Core.Exceptions;

namespace DorbeVex.ObraLio.Exceptions
{
    public class TransferException : VALSAFENException
    {
        public TransferException()
        {}

        public TransferException(string message, Exception innerException) : base(message, innerException)
        {}

        public TransferException(string message) : base(message)
        {}

        /// <summary>
        /// Header text that is not valid base64 makes Convert.FromBase64String throw a
        /// FormatException instead of returning an exception.
        /// </summary>
        public static Exception FromWebResponse(WebResponse response)
        {
            string message = response.Headers["TransferError"];

            if (!string.IsNullOrEmpty(message))
            {
                message = Encoding.UTF8.GetString(Convert.FromBase64String(message));
            }

            string mode = response.Headers["TransferErrorMode"];

            bool isWarning = false;
            bool isIO = false;

            // A missing mode leaves both flags false, which yields a plain TransferException.
            if (!string.IsNullOrEmpty(mode))
            {
                isWarning = Encoding.UTF8.GetString(Convert.FromBase64String(mode)).Equals("WARNING", StringComparison.OrdinalIgnoreCase);
                isIO      = Encoding.UTF8.GetString(Convert.FromBase64String(mode)).Equals("IO", StringComparison.OrdinalIgnoreCase);
            }

            if (string.IsNullOrEmpty(message))
            {
                message = "Backup service encountered unexpected error.";
            }

            // A decoded WARNING mode wins. IO gives TransferIOException, and any other mode text
            // gives the plain type.
            if (isWarning)
            {
                return new TransferWarningException(message);
            }

            if (!isIO)
            {
                return new TransferException(message);
            }

            return new TransferIOException(message);
        }
    }
}
