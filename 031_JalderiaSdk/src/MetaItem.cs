namespace Jalderia.Sdk
{
  using Jalderia.Common;

  /// <summary>
  /// Base wrapper over a JalderiaMetaItemInfo; typed values come from its Fields dictionary.
  /// </summary>
  public abstract class MetaItem
  {
    #region Interface

    /// <summary>
    /// Name of this object (meta item). 
    /// </summary>
    public string Name
    {
      get { return jalderiaMetaItemInfo.Name; }
    }

    /// <summary>
    /// Text (what to show in the UI, display name). 
    /// </summary>
    public string Text
    {
      get { return jalderiaMetaItemInfo.Text; }
    }

    /// <summary>
    /// Whether this item is container. 
    /// </summary>
    public bool IsContainer
    {
      get { return jalderiaMetaItemInfo.Container; }
    }

    /// <summary>
    /// Whether this item has sub-items.
    /// </summary>
    public bool HasSubitems
    {
      get { return jalderiaMetaItemInfo.HasSubitems; }
    }

    #endregion

    #region Implementation
    protected Jalderia.Common.JalderiaMetaItemInfo jalderiaMetaItemInfo;
    internal MetaItem(JalderiaMetaItemInfo jalderiaMetaItemInfo)
    {
      this.jalderiaMetaItemInfo = jalderiaMetaItemInfo;
    }

    /// <summary>
    /// Returns default(T) when the field is missing or its value is not of type T; it never throws
    /// because of a type mismatch.
    /// </summary>
    protected internal T GetFieldValue<T>(long fieldId)
    {
      T result = default(T);
      object fieldValue;
      if (jalderiaMetaItemInfo.Fields.TryGetValue(fieldId, out fieldValue) && fieldValue is T)
        result = (T)fieldValue;

      return result;
    }
    #endregion
  }
}
