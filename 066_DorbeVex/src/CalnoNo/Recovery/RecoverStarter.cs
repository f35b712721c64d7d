/*
 * Runs a file recovery on its own named background thread. RecoverFiles creates a starter and
 * starts a thread on Run. Run builds the processor with an overwrite callback, gives that
 * callback's helper the progress form as its parent, starts the processor and shows the form. It
 * then pumps window messages until the form's Closed event sets _closed, after which the thread
 * ends.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Windows.Forms;

namespace CalnoNo.Recovery
{
	public class RecoverStarter
	{
		private Account _account;
		private StringCollection _filesList;
		private string _finalDirectory;
		private bool _includePath;
		/// <summary>
		/// Set only by form_Closed; it is the exit condition for Run's message loop.
		/// </summary>
		private bool _closed = false;

		public RecoverStarter(Account account, StringCollection filesList, string finalDirectory, bool includePath)
		{
			_account = account;
			_filesList = filesList;
			_finalDirectory = finalDirectory;
			_includePath = includePath;
		}

		public static void RecoverFiles(Account account, StringCollection filesList, string finalDirectory, bool includePath)
		{
			RecoverStarter starter = new RecoverStarter(account, filesList, finalDirectory, includePath);
			ThreadStart threadStart = new ThreadStart(starter.Run);
			Thread thread = new Thread(threadStart);
			thread.Name = "Recover Files";			
			thread.Start();
		}

		public void Run()
		{
			OverrideFileUtilities _overrideFileUtilities = new OverrideFileUtilities();

			RecoveryProcessor recoveryProcessor = new RecoveryProcessor(_account, _filesList, _finalDirectory, _includePath, new OverrideCallback(_overrideFileUtilities.OverrideFileCallback));
			RecoverProgressForm recorverProgressForm = new RecoverProgressForm(recoveryProcessor);
			// The parent is set after construction because the form needs the processor, and the
			// processor needs the callback first.
			_overrideFileUtilities.ParentForm = recorverProgressForm;
			recorverProgressForm.Closed += new EventHandler(form_Closed);
			recoveryProcessor.Start();
			recorverProgressForm.Show();
			
			// With no Application.Run on this thread, DoEvents every 200 ms keeps the form
			// responsive until it closes.
			while(!_closed)
			{
				Thread.Sleep(200);
				System.Windows.Forms.Application.DoEvents();
			}
		}

		private void form_Closed(object sender, EventArgs e)
		{
			_closed = true;
		}
	}
}
