/*
 * Declares a disposable Windows user context that can log on, log out and report whether it is
 * active.
 */
using System;

namespace DorbeVex.Client.Library.Core.Impersonation
{
    public interface IWindowsUserContext: IDisposable
    {
        void Logon();

        void Logout();

        bool IsActive { get; }
    }
}
