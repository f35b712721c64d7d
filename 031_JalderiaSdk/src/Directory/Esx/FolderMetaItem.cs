/*
 * Wraps a VSphere folder item and reports what kind of managed object its children are.
 */
namespace Jalderia.Sdk.Directory.Esx
{
  using Jalderia.Base;
  using Jalderia.ObjectModel.Esx;

  public class FolderMetaItem : VSphereMetaItem
  {
    #region Interface

    #region Meta items fields

    /// <summary>
    /// What is the type of child managed objects.
    /// </summary>
    public ManagedObjectType ChildType
    {
      // The cast matches the FolderMetaItemInfo that the constructor accepts.
      get { return ((FolderMetaItemInfo) jalderiaMetaItemInfo).ChildType; }
    }

    #endregion
    #endregion

    #region Implementation
    internal FolderMetaItem(FolderMetaItemInfo esxMetaItemInfo, IEsxMetaItemNavigator esxNavigator)
      : base(esxMetaItemInfo, esxNavigator)
    {
    }
    #endregion
}
}
