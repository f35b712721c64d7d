/*
 * Carries the control identifier from the ActiveX wizard's control-changed event, copied once and
 * exposed read-only through Ctrl.
 */
using System;
using AxLocalBackupLib;
using LocalBackupLib;

namespace DorbeVex.Client.Library.UI.OldWizards.Local
{
	public class WizardPageControlChangedEventArgs : EventArgs
	{
		private readonly _WizardControlEnum _ctrl;

		public WizardPageControlChangedEventArgs(_DAxLocalBackupEvents_WizardPageControlChangedEvent e)
		{
			_ctrl = e.ctrl;
		}

		public _WizardControlEnum Ctrl
		{
			get { return _ctrl; }
		}
	}
}
