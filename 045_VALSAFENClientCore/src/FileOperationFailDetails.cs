/*
 * Pairs a file name with the exception raised while operating on that file; both are set once in
 * the constructor and are read-only afterwards.
 */
using System;

namespace VALSAFEN.Client.Core
{
    public sealed class FileOperationFailDetails
    {
        public string FileName { get; private set; }
        public Exception FaileDetails { get; private set; }

        public FileOperationFailDetails(string fileName, Exception ex)
        {
            FileName = fileName;
            FaileDetails = ex;
        }
    }
}
