/*
 * Presenter contract for the proxy settings form: the view edits the address, port text, user and
 * password, reads validity, then calls Save.
 */
using System.ComponentModel;

namespace DorbeVex.Client.Library.MVP
{
	public interface IInternetSettingsPresenter : Core.IPresenter, IDataErrorInfo, INotifyPropertyChanged, System.IDisposable
	{
		bool IsValid { get; }

		bool EnableProxy { get; set; }
		string ProxyAddress { get; set; }
		/// <summary>
		/// The port is typed as text; ProxyPort gives its numeric form.
		/// </summary>
		string ProxyPortString { get; set; }
		long ProxyPort { get; }
		string ProxyUser { get; set; }
		string ProxyPwd { get; set; }

		void Save();
	}
}
