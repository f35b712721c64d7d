/*
 * DataItem subclass with no members of its own; it is not itself marked Serializable.
 */
namespace Jalderia.ObjectModel.DataStorage
{
    public class DiskDataItem : DataItem
    {
    }
}
