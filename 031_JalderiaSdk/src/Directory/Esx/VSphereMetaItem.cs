namespace Jalderia.Sdk.Directory.Esx
{
  using System.Collections.Generic;
  using Jalderia.Base;
  using Jalderia.Common;
  using Jalderia.ObjectModel.Esx;

  /// <summary>
  /// vSphere inventory item; the info is expected to be an EsxMetaItemInfo, and its typed members
  /// cast it.
  /// </summary>
  public class VSphereMetaItem : MetaItem
  {
    internal VSphereMetaItem(EsxMetaItemInfo esxMetaItemInfo, IEsxMetaItemNavigator esxNavigator)
      : base(esxMetaItemInfo)
    {
      this.esxNavigator = esxNavigator;
    }

    /// <summary>
    /// The name is built from Type and MorefId through EsxMetaItemInfo.MakeName.
    /// </summary>
    public string VsphereItemName { get { return EsxMetaItemInfo.MakeName(Type.ToString(), MorefId); } }
    public VSphereMetaItem Parent
    { 
      get 
      {
        // Builds a new wrapper on each call, so two reads do not give the same instance.
        return new VSphereMetaItem(((EsxMetaItemInfo) jalderiaMetaItemInfo).ParentItem, ((IEsxMetaItemNavigator) esxNavigator));
      }
    }

    /// <summary>
    /// Builds a new list of base VSphereMetaItem wrappers on each read, so derived types are not
    /// kept.
    /// </summary>
    public IEnumerable<VSphereMetaItem> Subitems 
    {
      get
      {
        var result = new List<VSphereMetaItem>();
        foreach (var childItem in ((EsxMetaItemInfo)jalderiaMetaItemInfo).Subitems)
          result.Add(new VSphereMetaItem(childItem, ((IEsxMetaItemNavigator)esxNavigator)));

        return result;
      } 
    }

    /// <summary>
    ///Moref ID (VSphere ID) of the managed object. 
    /// </summary>
    public string MorefId
    {
      get { return ((EsxMetaItemInfo)jalderiaMetaItemInfo).MorefId; }
    }

    /// <summary>
    /// Indicates that this item is non-enumerable item of a collection. In this case, this item will be the first subitem of an enumerable item (with the same type). 
    /// </summary>
    public virtual bool NonEnumerable
    {
      get { return ((EsxMetaItemInfo) jalderiaMetaItemInfo).NonEnumerable; }
    }

    /// <summary>
    /// Indicates that this meta item was explored with all of its subitems. 
    /// </summary>
    public bool Expanded
    {
      get { return ((EsxMetaItemInfo)jalderiaMetaItemInfo).Expanded; }
    }

    /// <summary>
    /// managed object type
    /// </summary>
    public ManagedObjectType Type
    {
      get { return ((EsxMetaItemInfo)jalderiaMetaItemInfo).Type; }
    }

    /// <summary>
    /// Indicates that this meta item should not be explored any further. 
    /// </summary>
    public bool StopSign
    {
      get { return ((EsxMetaItemInfo)jalderiaMetaItemInfo).StopSign; }
    }

    /// <summary>
    /// Inventory path of managed object. 
    /// </summary>
    public string InventoryPath
    {
      get { return ((EsxMetaItemInfo)jalderiaMetaItemInfo).InventoryPath; }
    }

    #region meta items fields
    /// <summary>
    /// VM UUID
    /// </summary>
    public string InstanceUuid
    {
      // Fields 1001 to 1015 are read as strings; a missing field gives null.
      get { return GetFieldValue<string>(1001L); }
    }

    public string ResourcePool
    {
      get { return GetFieldValue<string>(1006L); }
    }

    public string HostName
    {
      get { return GetFieldValue<string>(1008L); }
    }

    public string DatastoreName
    {
      get { return GetFieldValue<string>(1007L); }
    }

    public string VirtualAppParentFolder
    {
      get { return GetFieldValue<string>(1009L); }
    }

    public string HostFolder
    {
      get { return GetFieldValue<string>(1011L); }
    }

    public string VmFolder
    {
      get { return GetFieldValue<string>(1012L); }
    }

    public string DatastoreFolder
    {
      get { return GetFieldValue<string>(1013L); }
    }

    public string AboutInfo
    {
      get { return GetFieldValue<string>(1002L); }
    }

    public string ParentVApp
    {
      get { return GetFieldValue<string>(1014L); }
    }

    /// <summary>
    /// Gives null when the field is missing or is not a string array.
    /// </summary>
    public string[] Datastores
    {
      get { return GetFieldValue<string[]>(1015L); }
    }
    #endregion
    #region Implementation
    private readonly IJalderiaMetaItemNavigator esxNavigator;
    #endregion
}
}
