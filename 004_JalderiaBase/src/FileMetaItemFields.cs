/*
 * File item fields, using the same codes 1 to 4 as the other item-field enums.
 */
namespace Jalderia.Base
{
  public enum FileMetaItemFields
  {
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,
  }
}
