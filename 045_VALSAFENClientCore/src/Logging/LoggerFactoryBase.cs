using Operations.Logger;

namespace VALSAFEN.Client.Core.Logging
{
  using JetBrains.Annotations;

  /// <summary>
  ///   Provides per-class logging.
  /// </summary>
  public abstract class LoggerFactoryBase
  {
    /// <summary>
    ///   The NDC.
    /// </summary>
    [NotNull] private readonly NestedDiagnosticsContext ndc = new NestedDiagnosticsContext();

    /// <summary>
    ///   All Loggers
    /// </summary>
    [NotNull, ItemNotNull] private readonly System.Collections.Generic.Dictionary<string, ILog> allLoggers = new System.Collections.Generic.Dictionary<string, ILog>();

    /// <summary>
    ///   Initializes a new instance of the <see cref="LoggerFactoryBase" /> class.
    /// </summary>
    protected LoggerFactoryBase()
    {
    }

    /// <summary>
    ///   Gets the NDC.
    /// </summary>
    /// <value>
    ///   The NDC.
    /// </value>
    public NestedDiagnosticsContext NDC
    {
      get { return ndc; }
    }

    /// <summary>
    ///   Inits this instance.
    /// </summary>
    public abstract void Init();

    /// <summary>
    ///   Creates the logger.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>
    ///   Returns a <see cref="ILog" /> object.
    /// </returns>
    [NotNull]
    protected abstract ILog CreateLogger([NotNull] string name);

    /// <summary>
    /// Creates the file logger.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>Returns <see cref="ILog"/> instance</returns>
    [NotNull]
    protected abstract ILog CreateFileLogger([NotNull] string name);

    /// <summary>
    ///   Returns an <see cref="ILog" /> implementation given a name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>
    ///   Returns a <see cref="ILog" /> object.
    /// </returns>
    [NotNull]
    public ILog GetLogger([NotNull] string name)
    {
      // One lock guards lookup and insert, so concurrent callers asking for one name get a single
      // instance.
      lock (allLoggers)
      {
        // Both getters share this dictionary. A name first created as a file logger is returned by
        // GetLogger too, and the reverse.
        if (allLoggers.ContainsKey(name))
        {
          return allLoggers[name];
        }

        // CreateLogger runs inside the lock, so a slow implementation blocks all other lookups.
        ILog log = CreateLogger(name);
        allLoggers.Add(name, log);
        return log;
      }
    }

    /// <summary>
    /// Gets the file logger by a name.
    /// </summary>
    /// <param name="name">The name.</param>
    /// <returns>Returns <see cref="ILog"/> instance</returns>
    [NotNull]
    public virtual ILog GetFileLogger([NotNull] string name)
    {
      // Same locking and caching as GetLogger, but new entries come from CreateFileLogger.
      lock (allLoggers)
      {
        if (allLoggers.ContainsKey(name))
        {
          return allLoggers[name];
        }

        ILog log = CreateFileLogger(name);
        allLoggers.Add(name, log);
        return log;
      }
    }
  }
}
