/*
 * Disposable reader that returns a modify time for a given path.
 */
using System;

namespace DorbeVex.Client.Library.Repositories
{
	public interface IProtectHistoryModifyTimeReader : IDisposable
	{
		DateTime ReadModifyTime(string path);
	}
}
