using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PresentationLibW.ViewModel.AccountTypeSelection
{
    /// <summary>
    /// Prints the recovery phrase (numbered words, with the account it belongs to) through the
    /// Windows print dialog; answers false when the user cancels it.
    /// </summary>
    public sealed class RecoveryPhrasePrinter
    {
        public bool Print(string[] phrase, string accountEmail, Window owner)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return false;

            var document = new FlowDocument { PagePadding = new Thickness(48) };
            document.Blocks.Add(new Paragraph(new Bold(new Run(accountEmail ?? string.Empty))));
            var list = new List { MarkerStyle = TextMarkerStyle.Decimal };
            foreach (var word in phrase ?? new string[0])
                list.ListItems.Add(new ListItem(new Paragraph(new Run(word))));
            document.Blocks.Add(list);

            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, accountEmail);
            return true;
        }
    }
}
