/*
 * Renders a bindable list of inline view-model items as WPF inlines on a TextBlock. Setting
 * InlineList fires a change callback. The callback clears the existing inlines, converts the new
 * items to Run, Bold and LineBreak elements, and adds them. If the change comes from a thread
 * other than the control's dispatcher thread, the add is queued through the dispatcher.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PresentationLibW.ViewModel.FormattedTextBlockInlines;
using Run = System.Windows.Documents.Run;
using LineBreak = System.Windows.Documents.LineBreak;
using Inline = System.Windows.Documents.Inline;
using Bold = System.Windows.Documents.Bold;
using System.Linq;

namespace PresentationLibW.CustomControls
{
    public class FormattedTextBlock : TextBlock
    {
        /// <summary>
        /// The change callback is the only path that rebuilds Inlines. Setting an equal value does
        /// not raise it.
        /// </summary>
        public static readonly DependencyProperty InlineListProperty =
            DependencyProperty.Register("InlineList",
                typeof(IEnumerable<IFormattedTextBlockInline>),
                typeof(FormattedTextBlock),
                new PropertyMetadata(OnPropertyChanged));

        public IEnumerable<IFormattedTextBlockInline> InlineList
        {
            get => (IEnumerable<IFormattedTextBlockInline>)GetValue(InlineListProperty);
            set => SetValue(InlineListProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is TextBlock textBlock))
                return;

            // Clearing comes before the type check, so assigning null or a non-matching value
            // leaves the block empty.
            textBlock.Inlines.Clear();

            if (!(e.NewValue is IEnumerable<IFormattedTextBlockInline> list))
                return;

            void Action()
            {
                textBlock.Inlines.AddRange(Convert(list));
            }

            // Inlines belong to the dispatcher thread. Off-thread callers get an asynchronous
            // BeginInvoke, so those inlines appear later.
            if (Thread.CurrentThread == textBlock.Dispatcher.Thread)
            {
                Action();
            }
            else
            {
                textBlock.Dispatcher.BeginInvoke(new System.Action(Action));
            }
        }

        /// <summary>
        /// Maps items in order and drops null items. It also drops items of any type other than the
        /// three it handles. For example, [Run "a", null, LineBreak, Bold "b"] becomes Run("a"),
        /// LineBreak, Bold(Run("b")).
        /// </summary>
        private static List<Inline> Convert(IEnumerable<IFormattedTextBlockInline> list)
        {
            var result = new List<Inline>();

            if (list == null)
                return result;

            var notNullList = list.Where(p => p != null);

            foreach (IFormattedTextBlockInline inline in notNullList)
            {
                if (inline is FormattedTextBlockRun)
                {
                    FormattedTextBlockRun runViewModel = inline as FormattedTextBlockRun;
                    result.Add(new Run(runViewModel.Text));
                }
                if (inline is FormattedTextBlockBold)
                {
                    FormattedTextBlockBold boldViewModel = inline as FormattedTextBlockBold;
                    result.Add(new Bold(new Run(boldViewModel.Text)));
                }
                if (inline is FormattedTextBlockLineBreak)
                {
                    result.Add(new LineBreak());
                }
            }

            return result;
        }
    }
}
