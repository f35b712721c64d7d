/*
 * Logging contract with five severities. Each severity comes in four forms: a plain value, a value
 * with an exception, a format string with arguments, and a format string with an exception. The
 * generic overloads accept any message type, and BufferedLogger logs its ToString. The Is*Enabled
 * properties let callers skip building costly messages.
 */
using System;
using JetBrains.Annotations;

namespace Operations.Logger
{
  public interface ILog
  {
    void Debug<T>(T message);
    void Debug<T>(Exception exception, T message);

    /// <summary>
    /// StringFormatMethod tells JetBrains code analysis that "format" is a composite format string,
    /// to be checked against paras.
    /// </summary>
    [StringFormatMethod ("format")]
    void Debug (string format, params object[] paras);

    [StringFormatMethod ("format")]
    void Debug (Exception exception, string format, params object[] paras);

    void Info<T>(T message);
    void Info<T>(Exception exception, T message);

    [StringFormatMethod ("format")]
    void Info (string format, params object[] paras);

    [StringFormatMethod ("format")]
    void Info (Exception exception, string format, params object[] paras);

    void Warn<T>(T message);
    void Warn<T>(Exception exception, T message);

    [StringFormatMethod ("format")]
    void Warn (string format, params object[] paras);

    [StringFormatMethod ("format")]
    void Warn (Exception exception, string format, params object[] paras);

    void Error<T>(T message);
    void Error<T>(Exception exception, T message);

    [StringFormatMethod ("format")]
    void Error (string format, params object[] paras);

    [StringFormatMethod ("format")]
    void Error (Exception exception, string format, params object[] paras);

    void Fatal<T>(T message);
    void Fatal<T>(Exception exception, T message);

    [StringFormatMethod ("format")]
    void Fatal (string format, params object[] paras);

    [StringFormatMethod ("format")]
    void Fatal (Exception exception, string format, params object[] paras);

    /// <summary>
    /// The enabled checks take no parameters, and NullLogger returns false from all of them.
    /// </summary>
    Boolean IsDebugEnabled
    {
      get;
    }

    Boolean IsInfoEnabled
    {
      get;
    }

    Boolean IsWarnEnabled
    {
      get;
    }

    Boolean IsErrorEnabled
    {
      get;
    }

    Boolean IsFatalEnabled
    {
      get;
    }
  }
}
