namespace DorbeVex.Client.Library.Core
{
    /// <summary>
    /// The texts of one file-list row (one per column, in the provider's column order), the object
    /// the row stands for and whether it shows checked.
    /// </summary>
    public class ListViewItemData
    {
        public ListViewItemData(int columns)
        {
            SubItems = new string[columns];
        }

        public string[] SubItems { get; private set; }

        public object Tag { get; set; }

        public bool IsChecked { get; set; }
    }
}
