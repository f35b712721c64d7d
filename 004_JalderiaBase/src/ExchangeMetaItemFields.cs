/*
 * Exchange item fields. The first four match the common item codes, and the rest count from base
 * 30 as 31, 33, 34 and 35.
 */
namespace Jalderia.Base
{
  public enum ExchangeMetaItemFields
  {
    Name = 1,
    Text = 2,
    Container = 3,
    HasSubitems = 4,

    ExchangeNames = 30 + 1,
    
    IsDbMounted = 30 + 3,
    IsDbInDAG = 30 + 4,
    IsDbActiveCopyOfDAG = 30 + 5,
  }
}
