using System;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// The server could not prepare an uploaded package for protection; ResultCodeDescription
    /// holds the server's result.
    /// </summary>
    [Serializable]
    public class PackageExtractionFailedException : VALSAFENException
    {
        public PackageExtractionFailedException(string message) : base(message) { }

        public string ResultCodeDescription { get; set; }
    }
}
