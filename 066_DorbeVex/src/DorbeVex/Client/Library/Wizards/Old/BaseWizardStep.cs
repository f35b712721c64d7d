using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.OldWizards
{
	/// <summary>
	/// One page of an old wizard. WizardForm loads a page with the previous page's SharedObject
	/// (LoadValues), lets the user go on when AllowNext agrees, enables Next while IsValid and tells
	/// every page how the wizard ended (ProcessFinishRequest).
	/// </summary>
	public class BaseWizardStep : UserControl
	{
		/// <summary>
		/// Raised when the page's state changes, so the container re-reads IsValid.
		/// </summary>
		public event EventHandler OnStateChanged;

		/// <summary>
		/// What the page hands to the next page's LoadValues.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual object SharedObject
		{
			get { return null; }
		}

		public virtual bool IsValid()
		{
			return true;
		}

		public virtual bool AllowNext()
		{
			return IsValid();
		}

		/// <summary>
		/// Loads the page from the previous page's shared object; false when it could not.
		/// Runs off the UI thread.
		/// </summary>
		public virtual bool LoadValues(object value)
		{
			return true;
		}

		/// <summary>
		/// Called on the current page when the next page could not load.
		/// </summary>
		public virtual void LoadValuesFailed()
		{
		}

		public virtual void ProcessFinishRequest(FinishResult finishResult)
		{
		}

		protected void RaiseOnWizardStepStateChanged()
		{
			var handler = OnStateChanged;
			if (handler != null) handler(this, EventArgs.Empty);
		}
	}
}
