/*
 * Implements log4net's error handler with empty methods, so reported appender errors are ignored.
 */
using System;
using log4net.Core;

namespace VALSAFEN.Integration.Log4net
{
    public class NullErrorHandler : IErrorHandler
    {
        public void Error(string message, Exception e, ErrorCode errorCode) { }
        public void Error(string message, Exception e) { }
        public void Error(string message) { }
    }
}
