namespace Jalderia.Sdk
{
  using System.Collections;
  using System.Collections.Generic;

  /// <summary>
  /// Lazily loaded enumerable: the backing list is created and filled by Refresh on first access to
  /// List.
  /// </summary>
  public abstract class InfrastructureEnumerable<T> : InfrastructureObject, IEnumerable<T>
  {
    #region Implementation
    protected InfrastructureEnumerable(Infrastructure infrastructure) : base(infrastructure) {}

    private IList<T> list;
    protected readonly object Latch = new object();
    /// <summary>
    /// Though the List is lazy initialized, it can be accessed before initialization
    /// Thread safety is guaranteed by Latch synchronization object.
    /// </summary>
    protected virtual IList<T> List {
      get {
        // Double-checked lock, so only one thread creates and fills the list.
        if (list == null) {
          lock (Latch) {
            if (list == null) {
              // Refresh runs while Latch is still held and list is already assigned, so a Refresh
              // that reads List will not recurse.
              list = CreateList(); Refresh();
            }
          }
        }
        return list;
      }
    }

    public virtual IEnumerator<T> GetEnumerator()
    {
      // Returns an enumerator over the live list; the lock covers only its creation, not the
      // iteration.
      lock (Latch)
        return List.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    protected virtual IList<T> CreateList()
    {
      return new List<T>();
    }
    #endregion
  }
}
