/*
 * Logger that discards everything: each ILog member has an empty body and every level check
 * returns false.
 */
using System;

namespace Operations.Logger
{
  /// <summary>
  /// Members are implemented explicitly, so they are reachable only through an ILog reference; a
  /// variable typed NullLogger shows no Debug or Info.
  /// </summary>
  public class NullLogger : ILog
  {
    public NullLogger ()
    {
    }

    #region ILog implementation

    /// <summary>
    /// Arguments are ignored without calling ToString or string.Format, so null messages and
    /// malformed format strings cause no exception here.
    /// </summary>
    void ILog.Debug<T>(T message)
    {}

    void ILog.Debug<T>(Exception exception, T message)
    {}

    void ILog.Debug (string format, params object[] paras)
    {}

    void ILog.Debug (Exception exception, string format, params object[] paras)
    {}

    void ILog.Info<T>(T message)
    {}

    void ILog.Info<T>(Exception exception, T message)
    {}

    void ILog.Info (string format, params object[] paras)
    {}

    void ILog.Info (Exception exception, string format, params object[] paras)
    {}

    void ILog.Warn<T>(T message)
    {}

    void ILog.Warn<T>(Exception exception, T message)
    {}

    void ILog.Warn (string format, params object[] paras)
    {}

    void ILog.Warn (Exception exception, string format, params object[] paras)
    {}

    void ILog.Error<T>(T message)
    {}

    void ILog.Error<T>(Exception exception, T message)
    {}

    void ILog.Error (string format, params object[] paras)
    {}

    void ILog.Error (Exception exception, string format, params object[] paras)
    {}

    void ILog.Fatal<T>(T message)
    {}

    void ILog.Fatal<T>(Exception exception, T message)
    {}

    void ILog.Fatal (string format, params object[] paras)
    {}

    void ILog.Fatal (Exception exception, string format, params object[] paras)
    {}

    /// <summary>
    /// Returning false lets callers that check these properties skip building messages at all.
    /// </summary>
    Boolean ILog.IsDebugEnabled
    {
      get{ return false; }
    }

    Boolean ILog.IsInfoEnabled
    {
      get{ return false; }
    }

    Boolean ILog.IsWarnEnabled
    {
      get{ return false; }
    }

    Boolean ILog.IsErrorEnabled
    {
      get{ return false; }
    }

    Boolean ILog.IsFatalEnabled
    {
      get{ return false; }
    }

    #endregion
  }
}
