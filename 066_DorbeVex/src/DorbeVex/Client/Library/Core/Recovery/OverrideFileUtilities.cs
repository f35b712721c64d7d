using System;
using System.Windows.Forms;
using DorbeVex.Client.Library.UI;

namespace DorbeVex.Client.Library.Core.Recovery
{
    /// <summary>
    /// Holds the overwrite or skip answer for one restore run; create a new instance per run.
    /// </summary>
    public class OverrideFileUtilities
    {
        #region Fields

        /// <summary>
        /// Gets or sets the parent form.
        /// </summary>
        private Form _parentForm;
        private OverrideState _overrideState = OverrideState.Question;
        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the parent form.
        /// </summary>
        public Form ParentForm
        {
            get
            {
                return _parentForm; 
            }
            set
            {
                _parentForm = value; 
            }
        }
        

        #endregion

        #region Constructors

		/// <summary>
		/// Constructor
		/// </summary>
		public OverrideFileUtilities()
		{
		}

         #endregion

		#region Functions

        /// <summary>
        /// Callback method used by the recovery module to notify that the file already exist on disk
        /// </summary>
        /// <param name="fileName">The output file name.</param>
        /// <returns>The one of the override actions</returns>
        public OverrideAction OverrideFileCallback(string fileName)
        {
            // The recovery module calls this from its worker thread, so the call is marshalled to
            // the thread that owns the parent form; the dialog and the state below are then only
            // touched on that thread. ParentForm must be set before the first call.
            if (_parentForm.InvokeRequired)
            {
                OverrideCallback callBack = OverrideFileCallback;
                return (OverrideAction)_parentForm.Invoke(callBack, 
                                                          new object[] { fileName });
            }

            // The state persists across calls, so one "all" answer settles every later file of
            // this restore without asking again.
            switch(_overrideState)
            {
                case OverrideState.OverrideAll:
                    return OverrideAction.Override;
                case OverrideState.SkipAll:
                    return OverrideAction.Skip;
                case OverrideState.Question:
                    using (FrmReplace frmReplace = new FrmReplace(fileName))
                    {
                        DialogResult res = frmReplace.ShowDialog(_parentForm);
                        switch (res)
                        {
                            // OK and No answer for this file only and leave the state at Question,
                            // so the next existing file asks again.
                            case DialogResult.OK:
                                return OverrideAction.Override;
                            case DialogResult.Yes:
                                _overrideState = OverrideState.OverrideAll;
                                return OverrideAction.Override;
                            case DialogResult.No:
                                return OverrideAction.Skip;
                            case DialogResult.Ignore:
                                _overrideState = OverrideState.SkipAll;
                                return OverrideAction.Skip;
                            default:
                                // Any other dialog result, such as closing the window, cancels the
                                // restore.
                                return OverrideAction.Cancel;
                        }
                    }
            }
            // Reached only if the enum gains a value that the switch does not handle.
            throw new NotSupportedException("Not supported OverrideState " + _overrideState);
        }

        #endregion

        private enum OverrideState
        {
            OverrideAll,
            SkipAll,
            Question
        }
    }
}
