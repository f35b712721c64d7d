using System;
using System.Collections;

namespace CalnoNo.TreeView.RecoveryProviders
{
  /// <summary>
  /// Accepts only objects whose exact type is RecoveryInfo. Subclasses are rejected because every
  /// hook compares GetType() for equality.
  /// </summary>
  public class RecoveryInfoCollection : CollectionBase
  {
    /// <summary>
    /// Gets or sets the <see cref="RecoveryInfo"/> at the specified index.
    /// </summary>
    public RecoveryInfo this[int index]
    {
      get { return (RecoveryInfo)List[index]; }
      set { List[index] = value; }
    }

    /// <summary>
    /// Adds the specified value to the <see cref="RecoveryInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="RecoveryInfo"/> to add.</param>
    /// <returns>The index of the newly added <see cref="RecoveryInfo"/>.</returns>
    public int Add(RecoveryInfo value)
    {
      // CollectionBase calls OnValidate and then OnInsert before storing. A null value throws
      // NullReferenceException there, since base validation is not called.
      return List.Add(value);
    }

    /// <summary>
    /// Determines the index of a specific <see cref="RecoveryInfo"/> in the <see cref="RecoveryInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="RecoveryInfo"/> whose index is being queried.</param>
    /// <returns>The zero-based index of the item if found in the list; otherwise -1.</returns>
    public int IndexOf(RecoveryInfo value)
    {
      // IndexOf and Contains run no validation, so any value can be passed and simply is not
      // found.
      return List.IndexOf(value);
    }

    /// <summary>
    /// Inserts the specified value into the <see cref="RecoveryInfoCollection"/>
    /// at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index where to insert the <see cref="RecoveryInfo"/></param>
    /// <param name="value">The <see cref="RecoveryInfo"/> to insert.</param>
    public void Insert(int index, RecoveryInfo value)
    {
      List.Insert(index, value);
    }

    /// <summary>
    /// Removes the specified value from the <see cref="RecoveryInfoCollection"/>.
    /// </summary>
    /// <param name="value">The <see cref="RecoveryInfo"/> to remove.</param>
    public void Remove(RecoveryInfo value)
    {
      // Runs OnValidate first. A value that is not in the list then makes CollectionBase throw
      // ArgumentException.
      List.Remove(value);
    }

    /// <summary>
    /// Determines whether the <see cref="RecoveryInfoCollection"/> contains
    /// the specified value.
    /// </summary>
    /// <param name="value">The <see cref="RecoveryInfo"/> to search for.</param>
    /// <returns><b>true</b> if the <see cref="RecoveryInfoCollection"/>
    /// contains the specified value; otherwise, <b>false</b>.</returns>
    public bool Contains(RecoveryInfo value)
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
      // OnValidate has already checked this type on every path that reaches here, so this check
      // repeats it.
      if (value.GetType() != typeof (RecoveryInfo))
      {
        throw new ArgumentException
            (
                "value must be of type RecoveryInfo.", "value");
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
      if (value.GetType() != typeof (RecoveryInfo))
      {
        throw new ArgumentException
            (
                "value must be of type RecoveryInfo.", "value");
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
      if (newValue.GetType() != typeof (RecoveryInfo))
      {
        throw new ArgumentException
            (
                "newValue must be of type RecoveryInfo.", "newValue");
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
      // Exact type match. A null value throws NullReferenceException here rather than
      // ArgumentNullException.
      if (value.GetType() != typeof (RecoveryInfo))
      {
        throw new ArgumentException("value must be of type RecoveryInfo.");
      }
    }
  }
}
