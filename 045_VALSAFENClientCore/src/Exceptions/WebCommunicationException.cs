using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Operations.Logger;

namespace VALSAFEN.Client.Core.Exceptions
{
    /// <summary>
    /// A call failed because the server could not be reached (as opposed to the server answering
    /// with an error). GetWebFailCause tells which connection failure an exception stands for.
    /// </summary>
    [Serializable]
    public class WebCommunicationException : VALSAFENException
    {
        public WebCommunicationException(string message) : base(message)
        {
        }

        public WebCommunicationException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Looks through the exception and its inner exceptions for a connection failure; an error
        /// answered by the server (a fault, any other HTTP status) is Unknown.
        /// </summary>
        public static WebFailCause GetWebFailCause(Exception exception, ILog log)
        {
            for (var ex = exception; ex != null; ex = ex.InnerException)
            {
                var cause = CauseOf(ex);
                if (cause != WebFailCause.Unknown)
                {
                    log?.Debug("Web fail cause [{0}] from {1}: {2}", cause, ex.GetType().Name, ex.Message);
                    return cause;
                }
            }

            return WebFailCause.Unknown;
        }

        private static WebFailCause CauseOf(Exception ex)
        {
            switch (ex)
            {
                case WebCommunicationException _:
                    return WebFailCause.ConnectionWasDroped;
                case FaultException _:
                    return WebFailCause.Unknown;
                case ServerTooBusyException _:
                    return WebFailCause.HighLoadOrMaintenance;
                case TimeoutException _:
                    return WebFailCause.TimedOut;
                case EndpointNotFoundException _:
                case CommunicationObjectAbortedException _:
                    return WebFailCause.ConnectionWasDroped;
                case WebException web:
                    return CauseOf(web);
                case SocketException socket:
                    return socket.SocketErrorCode == SocketError.TimedOut ? WebFailCause.TimedOut
                        : socket.SocketErrorCode == SocketError.HostNotFound ? WebFailCause.NameResolutionFailed
                        : WebFailCause.ConnectionWasDroped;
                case IOException _:
                    return WebFailCause.ConnectionWasDroped;
                default:
                    return WebFailCause.Unknown;
            }
        }

        private static WebFailCause CauseOf(WebException web)
        {
            switch (web.Status)
            {
                case WebExceptionStatus.Timeout:
                    return WebFailCause.TimedOut;
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure:
                    return WebFailCause.NameResolutionFailed;
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.PipelineFailure:
                    return WebFailCause.ConnectionWasDroped;
                case WebExceptionStatus.ProtocolError:
                    return (web.Response as HttpWebResponse)?.StatusCode == HttpStatusCode.ServiceUnavailable
                        ? WebFailCause.HighLoadOrMaintenance
                        : WebFailCause.Unknown;
                default:
                    return WebFailCause.Unknown;
            }
        }
    }
}
