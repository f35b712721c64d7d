/*
 * Disposable contract that checks whether a given root can be read.
 */
using System;

namespace VALSAFEN.Client.Core.Engines.Migration
{
    public interface IMigrationShareAccess : IDisposable
    {
        bool IsRootReadable(string root);
    }
}
