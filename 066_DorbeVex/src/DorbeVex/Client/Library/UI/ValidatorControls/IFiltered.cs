/*
 * A filtered input with a condition, a LossChar event and its underlying WinForms Control.
 */
using System;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	public interface IFiltered
	{
		event EventHandler LossChar;

		BaseCondition Condition { get; set; }

		Control Control { get; }
	}
}
