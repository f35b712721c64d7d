/*
 * Client channel sink that secures calls when the host's security mode is Microsoft-based, and
 * otherwise passes every call straight to the next sink. Each secured request gets transaction
 * headers and a body prefixed with the client's token id. The server's reply carries a transaction
 * state: AuthenticationRequired starts a credential handshake and then a resend. AccessDenied or
 * any unknown state throws, and SendingEncryptedResult is passed on. A successful handshake stores
 * the new token id and permission for the host, which later requests then carry. The synchronous
 * path makes up to two attempts. The async path falls back to the synchronous path when response
 * handling fails.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;
using Jalderia.Common.Security.Helpers;
namespace Jalderia.Common.Security
{
    public class MicrosoftBasedSecureClientChannelSink : BaseSecureClientChannelSink, IClientChannelSink
    {
        /// <summary>
        /// Static, so all instances in the process share it, and at most one handshake runs at a
        /// time.
        /// </summary>
        private static readonly object authHandshakeLock = new object();

        private readonly IClientChannelSink next;
        /// <summary>
        /// Fixed at construction from the host's security mode. A later change of mode is not seen
        /// by an existing sink.
        /// </summary>
        private readonly bool enabled;

        public MicrosoftBasedSecureClientChannelSink(IClientChannelSink nextSink, string host, TraceSource traceSource)
            : base(host, traceSource)
        {
            next = nextSink;

            var securityMode = current.GetInfo(this.host).Mode;
            enabled = securityMode.IsMicrosoftBased();
        }

        /// <summary>
        /// Used by the async path. It marks the caller's own headers as an encrypted message with
        /// this client's id.
        /// </summary>
        private static Stream SetupSecuredMessage(ITransportHeaders requestHeaders, Stream requestStream, string host)
        {
            requestHeaders.SetValue("sc_tt", SecureTransaction.SendingEncryptedMessage)
                          .SetValue("sc_tid", RemotingClient.Current.ClientId);

            return CreateSecuredStream(requestStream, host);
        }

        /// <summary>
        /// The secured body is the host's current token id followed by a full copy of the request
        /// body, rewound to position 0. A seekable source is put back at its starting position, so
        /// the same request can be copied again for a resend.
        /// </summary>
        private static Stream CreateSecuredStream(Stream requestStream, string host)
        {
            var securedRequestStream = new MemoryStream();

            StreamHelper.WriteGuid(RemotingClient.Current.GetInfo(host).TokenId, securedRequestStream);

            long initialPosition = -1;
            if (requestStream.CanSeek)
            {
                initialPosition = requestStream.Position;
            }
            // 2 << 19 sets a copy buffer of 1,048,576 bytes.
            requestStream.CopyTo(securedRequestStream, 2 << 19);
            if (requestStream.CanSeek)
            {
                requestStream.Position = initialPosition;
            }
            securedRequestStream.Position = 0;

            return securedRequestStream;
        }

        /// <summary>
        /// The token id is captured before taking the lock. If it has changed once the lock is
        /// held, another thread finished the handshake and this one returns. For example, if
        /// threads A and B both see AuthenticationRequired with token T, A gets token T2, and B
        /// then sees T2 differs from T and skips the handshake.
        /// </summary>
        private void ProcessAuthorizationHandshake(IMessage msg, TokenCheckResult authenticationReason)
        {
            traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] going to authorization handshake...",
                                     current.GetLogId());
            var remotingInfo = current.GetInfo(host, traceSource);
            var oldToken = remotingInfo.TokenId;

            lock (authHandshakeLock)
            {
                if (remotingInfo.TokenId != oldToken)
                {
                    traceSource.TraceMessage(TraceEventType.Information,
                                             "[ClientSink  {0}] TokenId has been changed by someone else, seemed another thread already done " +
                                             "authauthorization handshake, nothing to do",
                                             current.GetLogId());
                    //the token has been changed, seems another thread already done authorization handshake, nothing to do
                    return;
                }
                //otherwise we are the one who should perform authauthorization handshake
                traceSource.TraceMessage(TraceEventType.Information,
                                         "[ClientSink  {0}]  Token Id is the same as was -> we are the one who should perform authauthorization handshake",
                                         current.GetLogId());

                var provider = remotingInfo.CredentialProvider;
                var uri = new Uri(host);
                // Host-specific credentials are preferred, falling back to the provider's
                // parameterless credentials when the host lookup returns null.
                var credentials = provider.GetCredentials(uri.Host) ?? provider.GetCredentials();
              

                var machineName = GetMachineName();

                var authHeader = new TransportHeaders()
                    .SetValue("sc_tt", SecureTransaction.SendingAuthenticationInfo)
                    .SetValue("sc_tid", current.ClientId)
                    .SetValue("sc_atr", authenticationReason)
                    .SetValue("sc_auth", credentials.CredentialsAuthority)
                    .SetValue("sc_un", credentials.UserName)
                    .SetValue("sc_pwd", credentials.Password)
                    .SetValue("sc_dmn", credentials.Domain)
                    .SetValue("user_machine", machineName);

                ITransportHeaders responseHeaders;
                Stream returnStream;
                // The credentials travel only in headers, so the body is Stream.Null.
                next.ProcessMessage(msg, authHeader, Stream.Null, out responseHeaders, out returnStream);

                //если аутентификация прошла хорошо - то мы получили должен был получить новый токен
                if (FinishTransaction(responseHeaders, returnStream)) return;
                
            }
            
            // Reached when the handshake response does not report a completed state.
            throw new JalderiaException(JalderiaErrorId.AccessDeniedIncorrectTransactionState);
        
        }
        /// <summary>
        /// Returns true for either completed handshake state, after checking that a permission
        /// header and a non-empty token id were returned. A missing value throws. The stored token
        /// id and permission change only when the token id differs. Any other state returns false.
        /// </summary>
        private bool FinishTransaction(ITransportHeaders responseHeaders, Stream responseStream)
        {
            var responseTransactionState = CryptoHelper.ReadTransactionState(responseHeaders, traceSource, responseStream);
            switch (responseTransactionState)
            {
                case SecureTransaction.AuthenticationHandshakeCompleted:
                case SecureTransaction.SspiHandshakeComplete:
                    traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] completed authorization handshake", current.GetLogId());
                    Permission permission;
                    if (!responseHeaders.TryGetValueFromHeader("sc_prms", traceSource, out permission))
                    {
                        traceSource.TraceMessage(TraceEventType.Error,
                                                 "[ClientSink  {0}] Authentication failed. Cannot get permission from server response, throw",
                                                 current.GetLogId());
                        throw new JalderiaException(JalderiaErrorId.AccessDeniedNoPermissionToken);
                    }
                    // The new token id is read from the start of the response body.
                    var tokenId = responseStream.ReadGuid();
                    var info = current.GetInfo(host);
                    if (tokenId == Guid.Empty)
                    {
                        traceSource.TraceMessage(TraceEventType.Error,
                                                 "[ClientSink  {0}] Authentication failed. There is empty token id in server response, throw",
                                                 current.GetLogId());
                        throw new JalderiaException(JalderiaErrorId.AccessDeniedNoPermissionToken);
                        
                    }
                    if (tokenId != info.TokenId)
                    {
                        traceSource.TraceMessage(TraceEventType.Information,
                                                 "[ClientSink  {0}] New client token guid has been read/accepted from server response with" +
                                                 " client permission '{1}'. ",
                                                 current.GetLogId(), permission);
                        info.TokenId = tokenId;
                        info.Permission = permission;
                    }
                    else
                    {
                        traceSource.TraceMessage(TraceEventType.Information,
                                                 "[ClientSink  {0}] New client token the same as old, nothing to do",
                                                 current.GetLogId());
                    }
                    return true;

                default:
                    return false;
                    
            }
        }

        /// <summary>
        /// Sends the secured request and acts on the server's transaction state. Success is decided
        /// only by whether a response stream came back.
        /// </summary>
        private bool ProcessSecuredMessage(
            IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            // Building the SecuredRequest marks requestHeaders as an encrypted message with this
            // client's id.
            var securedRequest = new SecuredRequest(msg, requestHeaders, requestStream);

            
            SendToServerAndGetResponse(securedRequest, out responseHeaders, out responseStream);

            var responseTransactionState = CryptoHelper.ReadTransactionState(responseHeaders, traceSource, responseStream);
            ProcessTransaction(securedRequest, responseTransactionState,ref responseHeaders, ref responseStream);

           return responseStream != null;
        }

        private void SendToServerAndGetResponse(SecuredRequest securedRequest, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            // The secured stream is rebuilt on every send. A resend after a handshake therefore
            // carries the token id just stored, not the one sent first.
            next.ProcessMessage(securedRequest.Message, securedRequest.Headers, securedRequest.GetSecuredStream(host),
                                out responseHeaders, out responseStream);
        }

        private void ProcessTransaction(SecuredRequest securedRequest, SecureTransaction currentTransaction,
            ref ITransportHeaders responseHeaders, ref Stream responseStream)
        {
            switch (currentTransaction)
            {
                case SecureTransaction.AuthenticationRequired:
                    TokenCheckResult authenticationReason;
                    // The lookup result is ignored, so the reason keeps its default value when the
                    // header is missing.
                    responseHeaders.TryGetValueFromHeader("sc_atr", traceSource, out authenticationReason);

                    traceSource.TraceMessage(TraceEventType.Information,
                                             "[ClientSink  {0}] get server response 'AuthenticationRequired', reason is '{1}':'{2}', go to authorization handshake. ",
                                             current.GetLogId(), authenticationReason, responseHeaders.ReadString("sc_adinfo"));
                    // The handshake must finish before the resend, because the resend reads the
                    // token id that the handshake stores.
                    ProcessAuthorizationHandshake(securedRequest.Message, authenticationReason);
                    SendToServerAndGetResponse(securedRequest, out responseHeaders, out responseStream);
                   
                    break;
                case SecureTransaction.AccessDenied:
                    var reasonString = responseHeaders.ReadString("sc_adinfo");
                    traceSource.TraceMessage(TraceEventType.Information,
                                             "[ClientSink  {0}] get server 'AccessDenied' response, {1}. Throw exception",
                                             current.GetLogId(), string.IsNullOrEmpty(reasonString) ? "No additional information" : reasonString);

                    throw new JalderiaException(JalderiaErrorId.AccessDeniedBlocked);
                // A normal result passes through with its headers and stream unchanged.
                case SecureTransaction.SendingEncryptedResult:
                    break;

                default:
                    var reasonString2 = responseHeaders.ReadString("sc_adinfo");
                    traceSource.TraceMessage(TraceEventType.Information,
                                             "[ClientSink  {0}] get server '{1}' mb some weird unexpected things happened {2}. Throw exception",
                                             current.GetLogId(), currentTransaction, string.IsNullOrEmpty(reasonString2) ? "No additional information" : reasonString2);
                    // Any state not handled above is treated as an error, with a different error
                    // id from AccessDenied.
                    throw new JalderiaException(JalderiaErrorId.AccessDeniedNoPermissionToken);
            }
        }

        /// <summary>
        /// Makes at most two attempts. An attempt succeeds when a response stream comes back, and
        /// any "dbg_time" header is then copied into the call context as "DebugDuration". After a
        /// failed attempt a seekable stream is rewound for the second try, while a non-seekable one
        /// stops after one attempt. Both cases end in an exception.
        /// </summary>
        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            if (!enabled)
            {
                next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
                return;
            }
            try
            {
                long initialPosition = requestStream.CanSeek ? requestStream.Position : -1;
                for (int i = 0; i < 2; i++)
                {
                    if (ProcessSecuredMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream))
                    {
                        var debugTime = responseHeaders.ReadString("dbg_time");
                        if (!string.IsNullOrWhiteSpace(debugTime))
                        {
                            CallContext.SetData("DebugDuration", debugTime);
                        }
                        return;
                    }
                    if (!requestStream.CanSeek) break;

                    requestStream.Position = initialPosition;
                }
                traceSource.TraceMessage(TraceEventType.Warning,
                                         "[ClientSink  {0}] Something wrong, cannot process message for {1} attempts. Throw", current.GetLogId(), 2);
                throw new JalderiaException(JalderiaErrorId.AccessDeniedCannotProcessMessage);

            }
            finally
            {
                // When the sink is enabled, the request stream is closed on every exit, whether
                // the call succeeded or threw.
                requestStream.Close();
            }
        }

        /// <summary>
        /// Returns null, so this sink supplies no request stream of its own.
        /// </summary>
        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            return null;
          
        }

        public IClientChannelSink NextChannelSink { get { return next; } }

        #region async part
       
        /// <summary>
        /// The saved state is pushed with this sink, so AsyncProcessResponse later gets the
        /// original message, headers and stream back. Those are what it needs to rebuild the
        /// request or retry it synchronously.
        /// </summary>
        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            if (!enabled)
            {
                next.AsyncProcessRequest(sinkStack, msg, headers, stream);
                return;
            }
            var ar = new AsyncProcessingState(msg, headers, ref stream);
            
            // создаем новый поток с информацией о текущем клиенте
            var secureStream = SetupSecuredMessage(headers, stream, host);

            sinkStack.Push(this, ar);

            next.AsyncProcessRequest(sinkStack, msg, headers, secureStream);
        }

        /// <summary>
        /// A JalderiaException while handling the reply triggers one full synchronous retry of the
        /// saved request. If that retry fails too, the exception is logged and rethrown.
        /// </summary>
        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders responseHeaders, Stream responseStream)
        {
            if (!enabled)
            {
                sinkStack.AsyncProcessResponse(responseHeaders, responseStream);
                return;
            }
            var ar = (AsyncProcessingState)state;

            try
            {
                var responseTransactionState = GetCurrentTransaction(responseHeaders, responseStream);
                var securedRequest = new SecuredRequest(ar.Message, ar.Headers, ar.Stream);
                ProcessTransaction(securedRequest, responseTransactionState, ref responseHeaders, ref responseStream);
            }
            catch (JalderiaException pex)
            {
                traceSource.TraceException(TraceEventType.Warning, pex, "[ClientSink  {0}] Get error while AsyncProcessResponse" +
                                                                        " -> try the same in synchronous manner", current.GetLogId());

                //попробуем синхронно
                try
                {
                    ProcessMessage(ar.Message, ar.Headers, ar.Stream, out responseHeaders, out responseStream);
                }
                catch (Exception e)
                {
                    var tranzState = ar.Headers.ReadTransactionState(null);
                    traceSource.TraceException(TraceEventType.Warning, e, "[ClientSink  {0}] Get error on synchronous retry of async process '{1}'. Throw",
                        current.GetLogId(), tranzState);
                    throw;
                }
            }
            finally
            {
                // The saved request stream is closed whatever the outcome of the response
                // handling.
                ar.Stream.Close();
            }

            
            // A null response stream is only logged here, and it is still passed up the stack.
            if (responseStream == null)
            {
                traceSource.TraceMessage(TraceEventType.Warning,
                                         "[ClientSink  {0}] ACHTUNG AsyncProcessResponse -> call next async on the stack," +
                                         " but stream is null, current transaction is '{1}'", current.GetLogId(),
                                         responseHeaders.ReadTransactionState(traceSource));
            }

            sinkStack.AsyncProcessResponse(responseHeaders, responseStream);
        }
        #endregion

        
        #region Nested type: SecuredRequest
        /// <summary>
        /// Request state that stamps the encrypted-message headers when built, and can produce a
        /// fresh secured body from its stored stream on demand.
        /// </summary>
        private class SecuredRequest : AsyncProcessingState
        {
            public SecuredRequest(IMessage requestMessage, ITransportHeaders requestHeaders,
                Stream requestStream)
                : base(requestMessage, requestHeaders, requestStream)
            {
                requestHeaders.SetValue("sc_tt", SecureTransaction.SendingEncryptedMessage)
                              .SetValue("sc_tid", RemotingClient.Current.ClientId);
              
            }

            public Stream GetSecuredStream(string host)
            {
                return CreateSecuredStream(Stream, host);
            }

        }
        #endregion
    }
}
