/*
 * Declares the presenter contract for a screen that lists SQL prerequisite components and installs
 * them, with bindable state, error info and change notification for the view.
 */
using System.ComponentModel;
using DorbeVex.Client.Library.MVP.Core;
using DorbeVex.Client.Library.Tools.Install;

namespace DorbeVex.Client.Library.MVP
{
    /// <summary>
    /// Presenter for Prerequisites identifier screen.
    /// </summary>
    public interface ISqlPrerequisitesInstallerPresenter : IDataErrorInfo, INotifyPropertyChanged, IPresenter
    {
        BindingList<InstallActionInfo> Components { get; }
        bool IsInstalling { get; }
        bool HasInstalled { get; }
        string Status { get; }
        void Install();
    }
}
