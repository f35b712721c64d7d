/*
 * An inline that carries a text value, storing a null argument as an empty string so Text is never
 * null.
 */
namespace PresentationLibW.ViewModel.FormattedTextBlockInlines
{
    public class FormattedTextBlockRun : IFormattedTextBlockInline
    {
        public FormattedTextBlockRun(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; private set; }
    }
}
