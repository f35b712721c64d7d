/*
 * Wraps a datacenter inventory item and exposes its host, VM and datastore folders as navigable
 * VSphereMetaItem objects, built from the DatacenterMetaItemInfo the item was created with.
 */
namespace Jalderia.Sdk.Directory.Esx
{
  using Jalderia.Common;
  using Jalderia.ObjectModel.Esx;

  /// <summary>
  /// Class represents datacenter VSphere item.
  /// </summary>
  public class DatacenterMetaItem : VSphereMetaItem
  {
    #region Interface

    #region Meta items fields

    /// <summary>
    /// These three properties hide the base string properties of the same names, so a
    /// VSphereMetaItem reference returns the field values instead; each read here builds a new
    /// plain VSphereMetaItem, not a FolderMetaItem.
    /// </summary>
    public VSphereMetaItem HostFolder
    {
      get { return new VSphereMetaItem(((DatacenterMetaItemInfo) jalderiaMetaItemInfo).HostFolder, ((IEsxMetaItemNavigator) esxNavigator)); }
    }

    public VSphereMetaItem VmFolder
    {
      get { return new VSphereMetaItem(((DatacenterMetaItemInfo)jalderiaMetaItemInfo).VmFolder, ((IEsxMetaItemNavigator)esxNavigator)); }
    }

    public VSphereMetaItem DatastoreFolder
    {
      get { return new VSphereMetaItem(((DatacenterMetaItemInfo)jalderiaMetaItemInfo).DatastoreFolder, ((IEsxMetaItemNavigator)esxNavigator)); }
    }

    #endregion
    #endregion

    #region Implementation
    internal DatacenterMetaItem(DatacenterMetaItemInfo esxMetaItemInfo, IEsxMetaItemNavigator esxNavigator)
      : base(esxMetaItemInfo, esxNavigator)
    {
      this.esxNavigator = esxNavigator;
    }

    private readonly IJalderiaMetaItemNavigator esxNavigator;
    #endregion
}
}
