/*
 * Extends IDisposable so callers can ask whether an object is already disposed.
 */
using System;

namespace DorbeVex.Common
{
    public interface IDisposableEx : IDisposable
    {
        bool IsDisposed { get; }

    }
}
