/*
 * Drives a multi-step wizard form that hosts a container control raising Back, Next, Finish and
 * Load events, and moves an index over an ordered step collection in response. Showing a step
 * moves the state-changed subscription to that step, enables the finish button from the step's
 * validity and hands the step to the container. Next on a non-final step loads the following
 * step's values on a background delegate, behind a wait box, passing the current step's shared
 * object, and advances on the UI thread when loading returns true. Finish hands the result to
 * every step and closes the form.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;
using DorbeVex.Client.Library.UI.Controls;
using DorbeVex.Common;

namespace DorbeVex.Client.Library.UI.OldWizards.Online
{
	public class WizardForm : VALSAFENForm
	{
		/// <summary>
		/// Position of the shown step in Steps; only SetCurrentIndex assigns it.
		/// </summary>
		int currentIndex;
		FinishResult frResult;
		readonly BaseWizardStepCollection baseWizardStepCollection = new BaseWizardStepCollection();
		/// <summary>
		/// Wait box shown while the next step loads; disposed in ProcessAsync's finally block.
		/// </summary>
		IDisposable waitBoxDisposable;

		public WizardForm()
		{
			InitializeComponent();
		}
		public BaseWizardContainer wizardContainer;
		/// <summary>
		/// Setting keeps the form caption and the container's title equal, though the container
		/// receives it only if already assigned.
		/// </summary>
		public virtual string TitleText
		{
			get
			{
				return Text;
			}
			set
			{
				Text = value;
				if (wizardContainer != null)
				{
					wizardContainer.TitleFormText = value;
				}
			}
		}

		/// <summary>
		/// Limits the container focus call in OnActivated to the first activation.
		/// </summary>
		private bool firstTime = true;

		#region Properties

		public FinishResult FinishResult
		{
			get { return frResult; }
			set { frResult = value; }
		}

		public BaseWizardStepCollection Steps
		{
			get { return baseWizardStepCollection; }
		}

		/// <summary>
		/// Replacing the container disposes and removes every child control and detaches the four
		/// handlers from the old container before attaching them to the new one, so a discarded
		/// container no longer drives this form.
		/// </summary>
		public BaseWizardContainer WizardContainer
		{
			get
			{
				return wizardContainer;
			}
			set
			{
				if (wizardContainer != null)
				{
					foreach (Control cnt in Controls)
						cnt.Dispose();
					Controls.Clear();

					wizardContainer.Finish -= WizardContainer_DoFinish;
					wizardContainer.ClickBack -= WizardContainer_ClickBack;
					wizardContainer.ClickNext -= WizardContainer_ClickNext;
					wizardContainer.Load -= WizardContainer_Load;
				}

				wizardContainer = value;

				if (wizardContainer != null)
				{
					Controls.Add(wizardContainer);

					wizardContainer.Finish += WizardContainer_DoFinish;
					wizardContainer.ClickBack += WizardContainer_ClickBack;
					wizardContainer.ClickNext += WizardContainer_ClickNext;
					wizardContainer.Load += WizardContainer_Load;
					wizardContainer.Dock = DockStyle.Fill;
				}
			}
		}

		#endregion

		#region Method

		private int GetCurrentIndex()
		{
			return currentIndex;
		}

		/// <summary>
		/// The old step is unsubscribed before the index changes and the new one subscribed after,
		/// so only the shown step's state changes reach the finish button. With 3 steps, index 2
		/// gets the finish text; Back is hidden on index 0.
		/// </summary>
		private void SetCurrentIndex(int newIndex)
		{
			SubscribeOffStateChanged();

			currentIndex = newIndex;

			SubscribeOnStateChanged();

			UpdateStepUIState(this, EventArgs.Empty);

			var step = Steps[currentIndex];
			wizardContainer.SetStep(step);
			wizardContainer.SetFinishText((currentIndex + 1 == Steps.Count));
			wizardContainer.BackButton.Visible = currentIndex != 0;
		}

		void SubscribeOnStateChanged()
		{
			if (currentIndex >= 0 && currentIndex < Steps.Count)
				Steps[currentIndex].OnStateChanged += UpdateStepUIState;
		}

		void SubscribeOffStateChanged()
		{
			if (currentIndex >= 0 && currentIndex < Steps.Count)
				Steps[currentIndex].OnStateChanged -= UpdateStepUIState;
		}

		/// <summary>
		/// Serves both as the state-changed handler and as a direct refresh; the range check covers
		/// indexes outside Steps.
		/// </summary>
		void UpdateStepUIState(object s, EventArgs e)
		{
			if (currentIndex >= 0 && currentIndex < Steps.Count)
			{
				var currentStep = Steps[currentIndex];
				WizardContainer.EnableFinish(currentStep.IsValid());
			}
		}

		void WizardContainer_DoFinish(object sender, FinishWizardEventArgs e)
		{
			// Each step receives the result, in collection order, before the form closes.
			frResult = e.Result;
			foreach (BaseWizardStep step in Steps)
				step.ProcessFinishRequest(frResult);

			Close();
		}

		void WizardContainer_ClickBack(object sender, EventArgs e)
		{
			// Back on the first step ends the wizard with the Skip result instead of moving.
			if (GetCurrentIndex() == 0)
			{
				WizardContainer_DoFinish(this, new FinishWizardEventArgs(FinishResult.Skip));
				return;
			}
			SetCurrentIndex(GetCurrentIndex() - 1);
		}

		protected virtual async void WizardContainer_ClickNext(object sender, EventArgs e)
		{
			var currentOnFinish = GetCurrentIndex() + 1 == Steps.Count;
			var currentStep = Steps[GetCurrentIndex()];

			if (currentOnFinish)
			{
				// The last step must implement IFinishStep; if CanFinish is false after
				// FinishWizard, the wizard stays on that step.
				var finishStep = (IFinishStep)currentStep;
				// tell it to finish
				var r = await finishStep.FinishWizard();
				if (finishStep.CanFinish)
				{
					WizardContainer_DoFinish(this, new FinishWizardEventArgs(r));
					return;
				}
			}
			else
			{
				// is the current step ok to allow to proceed?
				if (!currentStep.AllowNext())
					return;
				// bit of a difference: the next step needs to be initialised with some values from the input page
				waitBoxDisposable = WaitBox.ShowBox(Resources.PleaseWait, this, wizardContainer);
				// Disabled while the next step loads; ProcessAsync re-enables it.
				currentStep.Enabled = false;
				var nextStep = Steps[currentIndex + 1];
				Func<object, bool> asyncLoad = nextStep.LoadValues;
				var sharedObject = Steps[currentIndex].SharedObject;
				// LoadValues runs off the UI thread with ProcessAsync as callback; the delegate is
				// passed as state so the callback can call EndInvoke on it.
				asyncLoad.BeginInvoke(sharedObject, ProcessAsync, asyncLoad);
			}
		}

		/// <summary>
		/// The finally block re-enables the step and disposes the wait box whether loading returned
		/// true, returned false or threw; only a true result reaches Process and advances the
		/// index.
		/// </summary>
		void ProcessAsync(IAsyncResult ar)
		{
			var wizardMethodInvoker = (Func<object, bool>)ar.AsyncState;
			try
			{
				var res = wizardMethodInvoker.EndInvoke(ar);
				if (!res)
				{
					// This callback can run on a worker thread, so UI work is marshalled to the UI
					// thread with Invoke.
					if (InvokeRequired)
					{
						Invoke((MethodInvoker)ProcessFailure);
					}
					else
					{
						Steps[GetCurrentIndex()].LoadValuesFailed();
					}
					return;
				}
			}
			catch (Exception ex)
			{
				// An exception is logged and the wizard stays where it is.
				SysLog.Error(ex, "System failure whilst checking step conditions");
				return;
			}
			finally
			{
				if (InvokeRequired)
				{
					Invoke((MethodInvoker)(() =>
						{
							Steps[GetCurrentIndex()].Enabled = true;
							waitBoxDisposable.Dispose();
						}));
				}
				else
				{
					Steps[GetCurrentIndex()].Enabled = true;
					waitBoxDisposable.Dispose();
				}
			}
			if (InvokeRequired)
			{
				Invoke((MethodInvoker)Process);
				return;
			}
			Process();
		}

        void Process()
        {
            SetCurrentIndex(GetCurrentIndex() + 1);
        }

		void WizardContainer_Load(object sender, EventArgs e)
		{
			// Step 0 gets a null shared object because no earlier step exists.
			if (Steps.Count > 0)
			{
				var currentStep = Steps[0];
				currentStep.LoadValues(null);
				SetCurrentIndex(0);
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			base.OnActivated(e);
			if (firstTime)
			{
				firstTime = false;
				wizardContainer.SetNextFocus();
			}
		}
		#endregion
		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(WizardForm));
			SuspendLayout();
			resources.ApplyResources(this, "$this");
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Name = "WizardForm";
			ResumeLayout(false);
		}

		private System.ComponentModel.Container components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		void ProcessFailure()
		{
			// The index has not advanced yet, so the step after the current one is the one whose
			// load returned false.
			Steps[GetCurrentIndex() + 1].LoadValuesFailed();
		}
	}
}
