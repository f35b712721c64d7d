/*
 * Reads the state, health, identity, name and virtual disks of a Hyper-V virtual machine from
 * fixed field numbers of its meta item.
 */
namespace Jalderia.Sdk.Directory
{
  using System;
  using System.Collections.Generic;
  using Jalderia.Common;
  using Jalderia.ObjectModel.HyperV;

  public class HypeVMachineMetaItem : MetaItem
  {
    #region Interface

    /// <summary>
    /// EnabledState parameter
    /// </summary>
    public ushort EnabledState
    {
      get
      {
        const int VMachineEnabledStateIndex = 25;
        // A missing field, or one not stored as ushort, yields 0, which cannot be told apart from
        // a real state of 0; the same holds for HyperVHealthState.
        return GetFieldValue<ushort>(VMachineEnabledStateIndex);
      }
    }

    /// <summary>
    /// HyperVHealthState parameter
    /// </summary>
    public ushort HyperVHealthState
    {
      get
      {
        const int VMachineHealthStateIndex = 26;
        return GetFieldValue<ushort>(VMachineHealthStateIndex);
      }
    }

    /// <summary>
    /// BIOSGUID parameter
    /// </summary>
    public string VMaсhineId
    {
      get
      {
        const int VMachineIdIndex = 32;
        // Never returns null: an absent or non-Guid field still gives the default Guid, which is
        // turned into text.
        return GetFieldValue<Guid>(VMachineIdIndex).ToString();
      }
    }

    /// <summary>
    /// ElementName parameter
    /// </summary>
    public string VMaсhineName
    {
      get
      {
        const int VMachineNameIndex = 33;
        return GetFieldValue<string>(VMachineNameIndex);
      }
    }

    /// <summary>
    /// List of machine virtual disks
    /// </summary>
    public IEnumerable<VirtualHardDiskInfo> Disks
    {
      get
      {
        const int VMachineDisksIndex = 27;
        // Returns null when the field is absent or holds another type.
        return GetFieldValue<IEnumerable<VirtualHardDiskInfo>>(VMachineDisksIndex);
      }
    }
    
    #endregion

    #region Implementation
    internal HypeVMachineMetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo): base(jalderiaMetaItemInfo)
    {
    }
    #endregion
  }
}
