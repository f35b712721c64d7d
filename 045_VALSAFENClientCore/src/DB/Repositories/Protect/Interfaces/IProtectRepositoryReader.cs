/*
 * A disposable reader that looks up one IProtectRecord by path.
 */
using System;

namespace VALSAFEN.Client.Core.DB.Repositories.Protect.Interfaces
{
    public interface IProtectRepositoryReader : IDisposable
    {
        IProtectRecord Read(string path);
    }
}
