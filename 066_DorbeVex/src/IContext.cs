/*
 * Declares what a client context offers callers: startup and setup wizards, the wizard home page,
 * an event bus and an options display.
 */
using System;
using VALSAFEN.Client.Core.Events.EventBus;
using DorbeVex.Client.Library;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.Wizards;

public interface IContext
{        
    void ShowStartupWizard(StartupModes startupMode, Action<bool> completed = null);
    IFrmWizardHomePage FrmWizardHomePage { get; }
    IEventBus EventBus { get; }
    void ShowOptions();
    void OpenSetupWizard(Wizard wizard, bool allowSeparateWindow);
}
