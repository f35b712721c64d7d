/*
 * Presenter contract for the email report setting: an on/off choice and an address, validity, a
 * description, and a text colour that follows the address box's focus, then Save.
 */
using System;
using System.Drawing;
using System.ComponentModel;


namespace DorbeVex.Client.Library.MVP
{
	public interface IEmailReportPresenter : Core.IPresenter, IDataErrorInfo, INotifyPropertyChanged, IDisposable
	{
		bool IsValid { get; }
		bool SendEmailReports { get; set; }
		string EmailAddress { get; set; }
		string Description { get; }
		void OnEmailTextBoxEntered();
		void OnEmailTextBoxLeave();
		Color TextColor { get; }

		void Save();
	}
}
