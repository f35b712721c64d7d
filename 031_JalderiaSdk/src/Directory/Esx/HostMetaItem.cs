/*
 * Marks a VSphere host item; it adds nothing to VSphereMetaItem and is built through an internal
 * constructor.
 */
namespace Jalderia.Sdk.Directory.Esx
{
  using Jalderia.Common;
  using Jalderia.ObjectModel.Esx;

  public class HostMetaItem : VSphereMetaItem
  {
    #region Implementation
    internal HostMetaItem(HostMetaItemInfo esxMetaItemInfo, IEsxMetaItemNavigator esxNavigator)
      : base(esxMetaItemInfo, esxNavigator)
    {
    }
    #endregion
}
}
