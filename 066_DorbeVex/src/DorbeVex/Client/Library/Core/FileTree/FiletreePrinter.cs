using System;
using System.IO;

namespace DorbeVex.Client.Library.Core.FileTree
{
    /// <summary>
    /// Simple console utility to print the <see cref="Filetree"/> structure.
    /// </summary>
    public class FiletreePrinter
    {
        private readonly TextWriter _writer;

        public FiletreePrinter(TextWriter writer)
        {
            if (writer == null) throw new ArgumentNullException("writer");
            _writer = writer;
        }

        public void Print(Filetree tree)
        {
            if (tree == null) throw new ArgumentNullException("tree");

            foreach (var root in tree.Roots) {
                _writer.WriteLine(root.Name);
                Print(root.Items, true, string.Empty);
            }
        }

        private void Print(FiletreeItem[] items, bool isRoot, string offset)
        {
            if (items == null) return;

            for (var i = 0; i < items.Length; i++) {

                var item = items[i];
                _writer.Write(offset);
                _writer.WriteLine("+--{0}", item.Name);

                if (! item.HasItems) continue;

                var isLast = i == items.Length - 1;
                var nameAdjust = new string(' ', item.Name.Length / 2 + 1);
                var newOffset = isLast && !isRoot
                                ? offset + "   " + nameAdjust 
                                : offset + "|  " + nameAdjust;
                Print(item.Items, false, newOffset);

                if (!isLast) _writer.WriteLine(newOffset);
            }
        }
    }
}
