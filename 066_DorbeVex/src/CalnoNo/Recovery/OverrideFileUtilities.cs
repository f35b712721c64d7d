/*
 * Decides for each file name whether to override or skip it, asking the user through a dialog
 * owned by ParentForm and remembering an "all" answer. ParentForm must be set before
 * OverrideFileCallback is called. Calls from other threads are marshalled onto the form's thread
 * with Invoke. A remembered answer then applies to every later call on the same instance.
 */
using System;
using System.Windows.Forms;
using VALSAFEN.Shared.Forms;

namespace CalnoNo.Recovery {
		#region OverrideFileUtilities
		public class OverrideFileUtilities	 {
				public OverrideFileUtilities() {
				}

				private Form _parentForm;

				public Form ParentForm {
						get {
								return _parentForm;
						}
						set {
								_parentForm = value;
						}
				}

				private enum OverrideState {
					OverrideAll,
					SkipAll,
					Question
				}

				/// <summary>
				/// Starts at Question so the first call always prompts; once it becomes OverrideAll
				/// or SkipAll, nothing sets it back to Question on this instance.
				/// </summary>
				private OverrideState _overrideState = OverrideState.Question;

				public OverrideAction OverrideFileCallback(string fileName) {

						// Re-enters this method on the form's thread, so the state check and the
						// dialog both run there.
						if (_parentForm.InvokeRequired) {
								OverrideCallback cb = OverrideFileCallback;
								return (OverrideAction)_parentForm.Invoke(cb, fileName);
						}
						else if (_overrideState == OverrideState.OverrideAll) {
								return OverrideAction.Override;
						}
						else if (_overrideState == OverrideState.SkipAll) {
								return OverrideAction.Skip;
						}
						else if (_overrideState == OverrideState.Question) {
								ReplaseMessageBox replace = new ReplaseMessageBox(fileName);
								DialogResult res = replace.ShowDialog(_parentForm);
								// OK and Cancel answer only this file, while Retry and Ignore also
								// fix override-all or skip-all for later calls; any other dialog
								// result throws NotSupportedException.
								switch (res) {
										case DialogResult.OK:
												return OverrideAction.Override;

										case DialogResult.Retry:
												_overrideState = OverrideState.OverrideAll;
												return OverrideAction.Override;

										case DialogResult.Cancel:
												return OverrideAction.Skip;

										case DialogResult.Ignore:
												_overrideState = OverrideState.SkipAll;
												return OverrideAction.Skip;

										default:
												throw new NotSupportedException(res + " not supported in MyMessageBox");
								}
						}
						else {
								throw new NotSupportedException("Not supported OverrideState " + _overrideState.ToString());
						}
				}
		}

		#endregion
}
