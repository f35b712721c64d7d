/*
 * Command contract: a runnable action, an availability flag, and change notification.
 */
using System;

namespace DorbeVex.Client.Library.UI
{

    public interface ICommand
    {
        void Execute();
        bool CanExecute { get; }
        event EventHandler CanExecuteChanged;
    }

}
