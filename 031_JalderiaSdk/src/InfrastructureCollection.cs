/*
 * Adds ICollection members to the observable infrastructure list. Reads lock Latch and go through
 * List, so the first read loads the list through Refresh; Add, Clear and Remove are left to
 * derived classes.
 */
namespace Jalderia.Sdk
{
  using System.Collections.Generic;

  public abstract class InfrastructureCollection<T> : InfrastructureObservableCollection<T>, ICollection<T>
  {
    #region Interface
    public virtual int Count {
      get {
        lock (Latch)
          return List.Count;
      }
    }

    public virtual bool IsReadOnly {
      get {
        return false;
      }
    }

    public virtual bool Contains(T item)
    {
      lock (Latch)
        return List.Contains(item);
    }

    public virtual void CopyTo(T[] array, int arrayIndex)
    {
      lock (Latch)
        List.CopyTo(array, arrayIndex);
    }

    /// <summary>
    /// Each derived class decides how a change reaches the infrastructure.
    /// </summary>
    public abstract void Add(T item);

    public abstract void Clear();
    
    public abstract bool Remove(T item);
    #endregion

    #region Implementation
    protected InfrastructureCollection(Infrastructure infrastructure)
      : base(infrastructure)
    {
    }
    #endregion
  }
}
