/*
 * Adds a CollectionChanged event to the infrastructure list, for derived collections to raise.
 */
namespace Jalderia.Sdk
{
  using System.Collections.Specialized;

  public abstract class InfrastructureObservableCollection<T> : InfrastructureEnumerable<T>,
                                                                INotifyCollectionChanged
  {
    #region Interface
    public event NotifyCollectionChangedEventHandler CollectionChanged;
    #endregion

    #region Implementation
    protected InfrastructureObservableCollection(Infrastructure infrastructure) : base(infrastructure) {}

    /// <summary>
    /// Raises the event synchronously on the caller's thread; with no subscribers it does nothing.
    /// </summary>
    protected void NotifyCollectionChanged(NotifyCollectionChangedEventArgs e)
    {
      if (CollectionChanged != null) {
        CollectionChanged(this, e);
      }
    }

    #endregion
  }
}
