/*
 * Checks text edits against a BaseCondition. HandledKeyPress vetoes a typed char by setting
 * Handled. FindInsert compares the old and new text to recover the replaced span and the inserted
 * text. InsertText then splices that insertion back in, keeping only chars that pass both checks.
 */
using System.Text;
using System.Windows.Forms;

namespace DorbeVex.Client.Library.UI.ValidatorControls
{
	internal class FilterCharProvider
	{
		internal static void HandledKeyPress(string oldText, int selectionStart, int selectionLength, KeyPressEventArgs e,
			BaseCondition condition)
		{
			if (condition == null) return;
			bool isValidChar = condition.IsValidChar(e.KeyChar);
			// Control chars such as backspace are never blocked here.
			if (!char.IsControl(e.KeyChar))
			{
				if (!isValidChar)
				{
					e.Handled = true;
					return;
				}
				string newText = oldText.Substring(0, selectionStart) + e.KeyChar +
					oldText.Substring(selectionStart + selectionLength);

				bool isValidString = condition.IsValidString(newText);
				if (!isValidString)
				{
					e.Handled = true;
				}
			}
		}

		internal static void FindInsert(string oldText, string newText, out int selectionStart, out int selectionLength,
			out string insertText)
		{
			//Find SelectionStart
			int start = 0;
			for (int i = 0; i < oldText.Length; i++)
			{
				if (i == newText.Length || oldText[i] != newText[i]) break;
				start = i + 1;
			}
	
			//Find SelectionLength
			int end = oldText.Length - 1;
			// Walks back from the shared suffix: old "abc" and new "aXc" give start 1 and end 1,
			// so the length is 1 and the inserted text is "X".
			while (end >= start && (newText.Length - oldText.Length + end >= start) &&
				(oldText[end] == newText[newText.Length - oldText.Length + end])) end--;

			selectionStart = start;
			selectionLength = end - start + 1;
			//Find InsertedText
			insertText = newText.Substring(selectionStart, newText.Length - oldText.Length + selectionLength);
		}

		//Validation + Invalid chars removing
		internal static string InsertText(string oldText, string insertText, int selectionStart, int selectionLength,
			BaseCondition condition, out bool skipChars)
		{
			skipChars = false;
			if (condition == null) return oldText.Substring(0, selectionStart) + insertText +
				oldText.Substring(selectionStart + selectionLength);

			string postText = oldText.Substring(selectionStart + selectionLength);
			StringBuilder sb = new StringBuilder(oldText.Length + insertText.Length);

			sb.Append(oldText.Substring(0, selectionStart));

			for (int i = 0; i < insertText.Length; i++)
			{
				char c = insertText[i];
				// Each char is tested against the text kept so far plus the untouched tail. A
				// rejected char is dropped and later chars are still tried.
				if (!condition.IsValidChar(c) || !condition.IsValidString(sb.ToString() + c + postText))
				{
					skipChars = true;
					continue;
				}
				sb.Append(c);
			}
			sb.Append(postText);
			return sb.ToString();
		}
	}
}
