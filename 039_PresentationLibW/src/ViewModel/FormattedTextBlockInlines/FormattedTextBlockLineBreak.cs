/*
 * An inline that carries no data; only its type distinguishes it from the other inlines.
 */
namespace PresentationLibW.ViewModel.FormattedTextBlockInlines
{
    public class FormattedTextBlockLineBreak : IFormattedTextBlockInline
    {
        public FormattedTextBlockLineBreak()
        {
        }
    }
}
