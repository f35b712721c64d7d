/*
 * Starts a file recovery with its progress form on one thread and the recovery work on another.
 * The form's events drive the processor's pause, resume and stop, and the form is subscribed to
 * the context's event aggregator while recovery runs. A shared running flag makes the form
 * minimize instead of closing until recovery finishes or is cancelled.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;
using VALSAFEN.Client.Core.Engines.Recovery;
using VALSAFEN.Client.Core.Engines.Recovery.GlobalEventNotifier;

namespace DorbeVex.Client.Library.Core.Recovery
{
    public sealed class RecoveryStarter
    {
        public static void StartRecoverFiles(RecoveryContext context)
        {
            FrmRecovery recoveryForm = new FrmRecovery();
            OverrideFileResolver resolver = new OverrideFileResolver(recoveryForm);
            // 045's runner answers the key (pass phrase) and undefined-original-path questions.
            RecoveryRunner runner = new RecoveryRunner(context, AskPassPhrase, resolver.ResolveFileAction);
            RecoveryProcessor recoveryProcessor = new RecoveryProcessor(context, resolver, runner, runner, new GlobalNotifier());

            RecoveryThread recoveryThread = new RecoveryThread(recoveryProcessor, recoveryForm);

            // The form gets its own thread with a message loop so recovery can run in parallel;
            // StartRecoverFiles returns right after both threads start.
            Thread threadApp = new Thread(FormThread) { Name = "Recovery UI"};
            threadApp.Start(recoveryThread);

            recoveryThread.Start();
        }

        private static string AskPassPhrase()
        {
            using (FrmUltrasafeMaxPassPhrase passPhraseForm = new FrmUltrasafeMaxPassPhrase())
            {
                // Null means the user dismissed the dialog without OK.
                return passPhraseForm.ShowDialog() == DialogResult.OK ? passPhraseForm.PassPhrase : null;
            }
        }

        private static void FormThread(object o)
        {
            Application.Run(((RecoveryThread)o).RecoveryUi);
        }

        private sealed class RecoveryThread
        {
            private readonly RecoveryProcessor recoveryProcessor;

            public RecoveryThread(RecoveryProcessor recoveryProcessor, FrmRecovery form)
            {
                this.recoveryProcessor = recoveryProcessor;
                this.RecoveryUi = form;

                this.RecoveryUi.Closing += form_Closing;
                // Cancel stops the processor and unsubscribes at once; clearing the flag lets the
                // form close even before RunRecovery returns.
                this.RecoveryUi.RecoveryCancel += () =>
                {
                    recoveryProcessor.Stop();
                    recoveryProcessor.Context.EventAggregator.Unsubscribe(form);
                    recoveryRunning = false;
                };
                this.RecoveryUi.RecoveryPause += state =>
                {
                    if (state)
                        recoveryProcessor.Pause();
                    else
                        recoveryProcessor.Resume();
                };
            }

            public FrmRecovery RecoveryUi { get; private set; }

            public void Start()
            {
                this.recoveryThread = new Thread(Recover){Name = "Recovery File Selection"  };
                this.recoveryThread.Start();
            }

            private void Recover()
            {
                // Subscription happens on the worker thread just before the run. The finally block
                // unsubscribes and clears the flag even when RunRecovery throws.
                this.recoveryProcessor.Context.EventAggregator.Subscribe(this.RecoveryUi);

                this.recoveryRunning = true;

                try
                {
                    this.recoveryProcessor.RunRecovery();
                }
                finally
                {
                    this.recoveryProcessor.Context.EventAggregator.Unsubscribe(this.RecoveryUi);
                    this.recoveryRunning = false;
                }
            }

            private void form_Closing(object sender, System.ComponentModel.CancelEventArgs e)
            {
                // While recovery runs, closing is cancelled and the window is minimized instead,
                // so the form stays open until the run ends or is cancelled.
                if (recoveryRunning)
                {
                    e.Cancel = true;
                    ((System.Windows.Forms.Form)sender).WindowState = System.Windows.Forms.FormWindowState.Minimized;
                }
            }

            private bool recoveryRunning;
            private Thread recoveryThread;
        }
    }

}
