namespace Jalderia.Sdk.Directory
{
  using System.Collections.Generic;
  using Jalderia.Base;
  using Jalderia.Common;

  /// <summary>
  /// Exchange meta item whose flags are read from numbered fields and depend on TypeId.
  /// </summary>
  public class ExchangeMetaItem : MetaItem
  {
    #region Interface

    /// <summary>
    /// Returns "Is mounted" state of Database or Information store
    /// </summary>
    public bool IsMounted
    {
      get
      {
        const int StateFieldNumber = 33;
        // Only TypeId 7 or 9 can report mounted; any other type gives false without reading the
        // field.
        return (jalderiaMetaItemInfo.TypeId == 7 || jalderiaMetaItemInfo.TypeId == 9) && GetFieldValue<bool>(StateFieldNumber);
      }
    }

    /// <summary>
    /// Returns "Is mounted in cluster" state of Database
    /// </summary>
    public bool IsInDag
    {
      get
      {
        const int StateFieldNumber = 34;
        // Only TypeId 7 is checked; a missing field or one of another type gives false.
        return jalderiaMetaItemInfo.TypeId == 7 && GetFieldValue<bool>(StateFieldNumber);
      }
    }

    /// <summary>
    /// Returns "Is cluster active copi" state of Database
    /// </summary>
    public bool IsActiveCopyOfDag
    {
      get
      {
        const int StateFieldNumber = 35;
        return jalderiaMetaItemInfo.TypeId == 7 && GetFieldValue<bool>(StateFieldNumber);
      }
    }

    /// <summary>
    /// Returns list of mailboxes
    /// </summary>
    public List<string> Mailboxes
    {
      get
      {
        const int MailboxesFieldNumber = 31;
        // For other types an empty new list is returned; if the field is missing, GetFieldValue
        // gives null instead.
        return jalderiaMetaItemInfo.TypeId == 7 || jalderiaMetaItemInfo.TypeId == 9 ? GetFieldValue<List<string>>(MailboxesFieldNumber) :new List<string>();
      }
    }

    #endregion

    #region Implementation

    internal ExchangeMetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo): base(jalderiaMetaItemInfo)
    {
    }
    #endregion
  }
}
