/*
 * Declares an ApplicationException subclass that carries a message and, optionally, the exception
 * that caused it.
 */
using System;

namespace DorbeVex.Common.Exceptions {
  public class ConfiguratoinProtectionException : ApplicationException {
    public ConfiguratoinProtectionException(string message) : base(message) {
    }

    /// <summary>
    /// Passes ex to the base as InnerException, so the underlying cause is kept.
    /// </summary>
    public ConfiguratoinProtectionException(string message, Exception ex) : base(message, ex) {
    }
  }
}
