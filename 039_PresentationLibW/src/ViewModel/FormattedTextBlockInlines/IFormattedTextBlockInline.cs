namespace PresentationLibW.ViewModel.FormattedTextBlockInlines
{
    /// <summary>
    /// One piece of a FormattedTextBlock's text: a run, a bold run or a line break.
    /// </summary>
    public interface IFormattedTextBlockInline
    {
    }
}
