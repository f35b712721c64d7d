/*
 * Presenter contract for a wizard step that changes the account type: three targets, each with a
 * choice flag and an enabled flag, plus a pass phrase typed twice.
 */
using System;
using System.ComponentModel;


namespace DorbeVex.Client.Library.MVP
{
	public interface IChangeAccountTypeStepPresenter : Core.IPresenter, IWizardStepPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
	{
		bool ToRegular { get; set; }
		bool ToRegularEnabled { get; }
		bool ToUltrasafe { get; set; }
		bool ToUltrasafeEnabled { get; }
		bool ToUltrasafeMax { get; set; }
		bool ToUltrasafeMaxEnabled { get; }
		string PassPhrase { get; set; }
		string ConfirmPassPhrase { get; set; }
	}
}
