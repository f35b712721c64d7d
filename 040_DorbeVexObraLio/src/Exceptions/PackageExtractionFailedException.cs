/*
 * Exception for a failed server-side package extraction, carrying the message plus an optional
 * result-code description that callers may set.
 */
#region Using directives

using DorbeVex.Client.Library.Exceptions;

#endregion

namespace DorbeVex.ObraLio.Exceptions
{
    public class PackageExtractionFailedException
        : TransferException
    {
        #region Constructors

        public PackageExtractionFailedException(
            string message
        ) : base( message ) {}

        #endregion

        public string ResultCodeDescription { get; set; }
    }
}
