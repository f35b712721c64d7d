/*
 * An IDisposable that also reports whether it has already been disposed.
 */
using System;

namespace DorbeVex.Client.Library.Tools;

public interface IDisposableEx : IDisposable
{
	bool IsDisposed { get; }
}
