/*
 * Contract for the application context, giving access to wizards, the options dialog, the wizard
 * home page and an event bus.
 */
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;

namespace System {

    public interface IContext {
        /// <summary>
        /// The optional completion callback defaults to null and receives a bool.
        /// </summary>
        void ShowStartupWizard(StartupModes startupMode, Action<bool> completed = null);
        IFrmWizardHomePage FrmWizardHomePage { get; }
        IEventBus EventBus  { get;  }
        void ShowOptions();
        void OpenSetupWizard(Wizard wizard, bool allowSeparateWindow);
    }

    
}
