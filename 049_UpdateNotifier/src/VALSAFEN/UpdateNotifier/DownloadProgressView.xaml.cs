using System.Windows;

namespace VALSAFEN.UpdateNotifier
{
	/// <summary>
	/// The download progress window of <see cref="Update.Run"/>, bound to a <see cref="DownloadProgressViewModel"/>.
	/// </summary>
	public partial class DownloadProgressView : Window
	{
		public DownloadProgressView()
		{
			InitializeComponent();
			Title = Properties.Resources.Program_Main_Online_Backup_UpdateNotifier;
		}
	}
}
