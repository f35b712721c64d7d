/*
 * Exposes Windows Forms image lists for tree and list views, and maps tags or items to image
 * indexes.
 */
using System.Windows.Forms;

namespace CalnoNo.TreeView
{
    public interface ITreeImagesProvider
    {
        ImageList TreeViewImages { get; }
        ImageList ListViewSmallImages { get; }
        ImageList ListViewLargeImages { get; }
        int GetIndexInTreeView(object tag);
        int GetSelectedIndexInTreeView(object tag);
        int GetIndexInListView(object item);
    }
}
