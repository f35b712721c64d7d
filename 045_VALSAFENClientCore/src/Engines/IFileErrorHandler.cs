/*
 * Receives per-file failures as a path and an exception, and exposes an UnhandledFileError event.
 */
using System;

namespace VALSAFEN.Client.Core.Engines
{
    public interface IFileErrorHandler
    {
        event EventHandler<FileErrorArgs> UnhandledFileError;

        void OnFailed(string path, Exception e);
    }
}
