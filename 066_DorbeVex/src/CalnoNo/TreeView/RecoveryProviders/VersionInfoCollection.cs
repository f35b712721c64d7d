using System;
using System.Collections;

namespace CalnoNo.TreeView.RecoveryProviders
{
  /// <summary>
  /// Typed list of versions that stamps its owner onto each item added or inserted and clears it on
  /// removal.
  /// </summary>
  public class VersionInfoCollection : CollectionBase
  {
    private RecoverFileInfo parentFileInfo;

    public RecoverFileInfo ParentFileInfo
    {
      get
      {
        return parentFileInfo;
      }
      set
      {
        parentFileInfo = value;
      }
    }
    /// <summary>
    /// The parent may be null, and every added item then gets a null parent.
    /// </summary>
    public VersionInfoCollection(RecoverFileInfo parentFileInfo)
    {
      this.parentFileInfo = parentFileInfo;
    }

    /// <summary>
    /// Gets or sets the <see cref="VersionInfo"/> at the specified index.
    /// </summary>
    public VersionInfo this[int index]
    {
      get { return (VersionInfo)List[index]; }
      // This setter does not assign ParentFileInfo, unlike Add and Insert.
      set { List[index] = value; }
    }

    /// <summary>
    /// Adds the specified value to the <see cref="VersionInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="VersionInfo"/> to add.</param>
    /// <returns>The index of the newly added <see cref="VersionInfo"/>.</returns>
    public int Add(VersionInfo value)
    {
      // The parent is assigned before validation, so it stays set even if the add then throws. A
      // null value throws NullReferenceException here.
      value.ParentFileInfo = parentFileInfo;
      return List.Add(value);
    }

    /// <summary>
    /// Determines the index of a specific <see cref="VersionInfo"/> in the <see cref="VersionInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="VersionInfo"/> whose index is being queried.</param>
    /// <returns>The zero-based index of the item if found in the list; otherwise -1.</returns>
    public int IndexOf(VersionInfo value)
    {
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts the specified value into the <see cref="VersionInfoCollection"/>
    /// at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index where to insert the <see cref="VersionInfo"/></param>
    /// <param name="value">The <see cref="VersionInfo"/> to insert.</param>
    public void Insert(int index, VersionInfo value)
    {
      // Set before List.Insert, so a bad index still leaves the parent assigned.
      value.ParentFileInfo = parentFileInfo;
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified value from the <see cref="VersionInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="VersionInfo"/> to remove.</param>
    public void Remove(VersionInfo value)
    {
      // Cleared before removal. A value that is not in the list loses its parent even though
      // CollectionBase then throws.
      value.ParentFileInfo = null;
      List.Remove(value);
    }

    /// <summary>
    /// Determines whether the <see cref="VersionInfoCollection"/> contains
    /// the specified value.
    /// </summary>
    /// <param name="value">The <see cref="VersionInfo"/> to search for.</param>
    /// <returns><b>true</b> if the <see cref="VersionInfoCollection"/>
    /// contains the specified value; otherwise, <b>false</b>.</returns>
    public bool Contains(VersionInfo value)
    {
      return List.Contains(value);
    }

    /// <summary>
    /// Performs additional custom processes before inserting a
    /// new element into the CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at which to insert value.</param>
    /// <param name="value">The new value of the element at index.</param>
    protected
        override
        void OnInsert(int index, Object value)
    {
      if (value.GetType() != typeof(VersionInfo))
      {
        throw new ArgumentException
            (
                "value must be of type VersionInfo.", "value");
      }
    }

    /// <summary>
    /// Performs additional custom processes when removing
    /// an element from the CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at which value can be found.</param>
    /// <param name="value">The value of the element to remove from index.</param>
    protected
        override
        void OnRemove(int index, Object value)
    {
      if (value.GetType() != typeof(VersionInfo))
      {
        throw new ArgumentException
            (
                "value must be of type VersionInfo.", "value");
      }
    }

    /// <summary>
    /// Performs additional custom processes when setting a
    /// value in the CollectionBase instance.
    /// </summary>
    /// <param name="index">The zero-based index at which oldValue can be found.</param>
    /// <param name="oldValue">The value to replace with newValue.</param>
    /// <param name="newValue">The new value of the element at index.</param>
    protected
        override
        void OnSet(int index, Object oldValue, Object newValue)
    {
      if (newValue.GetType() != typeof(VersionInfo))
      {
        throw new ArgumentException
            (
                "newValue must be of type VersionInfo.", "newValue");
      }
    }

    /// <summary>
    /// Performs additional custom processes when validating a value.
    /// </summary>
    /// <param name="value">The object to validate.</param>
    /// <remarks>Set is called when value is invalid.</remarks>
    protected
        override
        void OnValidate(Object value)
    {
      // Only the exact type VersionInfo passes. Subclasses are rejected.
      if (value.GetType() != typeof(VersionInfo))
      {
        throw new ArgumentException("value must be of type VersionInfo.");
      }
    }
  }
}
