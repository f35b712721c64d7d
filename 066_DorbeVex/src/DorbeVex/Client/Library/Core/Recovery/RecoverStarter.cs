/*
 * Starts a file recovery on a new worker thread named "Recover Files", which takes the
 * application's culture for both culture settings. On that thread, Run wires a RecoveryProcessor
 * to a progress form and to an OverrideFileUtilities callback that asks what to do with existing
 * files. It then starts the processor, shows the form and pumps messages until the form closes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;
using VALSAFEN.Client.Core.AccountManagement.User;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public class RecoverStarter
    {
		private readonly Account account;
		private readonly List<string> filesList;
		private readonly string finalDirectory;
		private readonly bool includePath;
	    /// <summary>
	    /// Set only by form_Closed and polled by the loop in Run, which ends once it is true.
	    /// </summary>
	    private bool closed;

		public RecoverStarter(Account account, List<string> filesList, string finalDirectory, bool includePath)
		{
			this.account = account;
			this.filesList = filesList;
			this.finalDirectory = finalDirectory;
			this.includePath = includePath;
		}

        public Account Account { get { return account; } }
        public List<string> FilesList { get { return filesList; } }
        public string FinalDirectory { get { return finalDirectory; } }
        public bool IncludePath {get { return includePath; }}
        public bool Closed { get { return closed; } }

        public static void RecoverFiles(Account account, List<string> filesList, string finalDirectory, bool includePath)
		{
			RecoverStarter starter = new RecoverStarter(account, filesList, finalDirectory, includePath);
			RunRecover(starter);
		}

		protected static void RunRecover(RecoverStarter inst)
		{
			ThreadStart ts = new ThreadStart(inst.Run);
			Thread thread = new Thread(ts);
			thread.CurrentCulture = Application.CurrentCulture;
			thread.CurrentUICulture = Application.CurrentCulture;
			thread.Name = "Recover Files";
			thread.Start();
		}

		public virtual void Run()
		{
		    OverrideFileUtilities overrideUtilities = new OverrideFileUtilities();
            RecoveryProcessor processor = new RecoveryProcessor(Account, FilesList, FinalDirectory, 
                IncludePath, overrideUtilities.OverrideFileCallback);

		    FrmRecoverProgress recoverForm = null;
            recoverForm = new FrmRecoverProgress(processor);
            // This must come before processor.Start, because the override callback reads the
            // parent form to decide on Invoke and to own the replace dialog.
            overrideUtilities.ParentForm = recoverForm;
            // always catch when recover form is closed
            recoverForm.Closed += new EventHandler(form_Closed);
			FrmRecoverProgress.RecoverInProgress = true;

            // start the recovery
            processor.Start();
            //show the form
            recoverForm.Show();

            // The form was created on this thread, so this loop dispatches its messages every 200
            // ms, including marshalled override-callback calls, until the form closes.
            while (Closed == false)
			{
				Thread.Sleep(200);
				Application.DoEvents();
			}
		}

        void form_Closed(object sender, EventArgs e)
        {
            closed = true;
        }
    }
}
