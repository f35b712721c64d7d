namespace Jalderia.Sdk
{
  using System;

  /// <summary>
  /// Base for every object bound to one Infrastructure; the binding is fixed at construction and
  /// can never be null.
  /// </summary>
  public abstract class InfrastructureObject
  {
    #region Interace
    /// <summary>
    /// Gets the infrastructure the object belongs to.
    /// </summary>
    public Infrastructure Infrastructure {
      get {
        return infrastructure;
      }
    }

    /// <summary>
    /// Synchronizes the Infrastructure object state with the infrastructure.
    /// </summary>
    public abstract void Refresh();
    #endregion

    #region Implementation
    private readonly Infrastructure infrastructure;

    protected InfrastructureObject(Infrastructure infrastructure)
    {
      // Rejecting null here lets every derived member use Infrastructure without null checks.
      if (infrastructure == null)
        throw new ArgumentNullException("infrastructure");
      this.infrastructure = infrastructure;
    }

    /// <summary>
    /// Synchronization primitive.
    /// </summary>
    protected readonly object SyncRoot = new object();

    // The same synchronization object under the names the derived classes lock on.
    protected object Latch { get { return SyncRoot; } }
    protected object sync { get { return SyncRoot; } }
    protected object rulesLock { get { return SyncRoot; } }
    protected object LockObject { get { return SyncRoot; } }
    protected object SynchronizerObject { get { return SyncRoot; } }
    protected object Locker { get { return SyncRoot; } }
    protected object SyncObj { get { return SyncRoot; } }
    protected object RPolicyLatch { get { return SyncRoot; } }
    protected object syncRoot { get { return SyncRoot; } }
    protected object latch { get { return SyncRoot; } }

    // The SDK trace source, as Infrastructure.TraceSource.
    protected static System.Diagnostics.TraceSource TraceSource { get { return Jalderia.Sdk.Infrastructure.TraceSource; } }
    #endregion
  }
}
