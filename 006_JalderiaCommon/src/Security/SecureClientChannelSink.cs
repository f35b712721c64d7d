/*
 * Wraps remoting client requests in an encrypted envelope when the host's security mode counts as
 * Jalderia native. Each request is re-encrypted with the host's current token id placed ahead of
 * the body, and its headers are tagged with the transaction type and client id. The secure
 * transaction state in each response drives the next step. An RSA key exchange hands the server
 * the client's symmetric key and IV, an authorization handshake sends RSA-encrypted credentials,
 * and after either one the original request is resent and the result is decrypted. The synchronous
 * path makes at most two attempts; the asynchronous path pushes its state on the sink stack and
 * falls back to the synchronous path on any JalderiaException. Encryption keys, client id, token
 * id and permission live in shared client state, and a static lock serializes authorization
 * handshakes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Messaging;
using System.Security.Cryptography;

using Jalderia.Base;
using Jalderia.Base.Errors;
using Jalderia.Base.Tracing;

using Jalderia.Common.Security.Helpers;

namespace Jalderia.Common.Security
{
    public class SecureClientChannelSink : BaseSecureClientChannelSink, IClientChannelSink
    {
        #region AuthHandshakeLock
        /// <summary>
        /// Static, so one lock is shared by every sink instance and only one authorization
        /// handshake runs at a time in the process.
        /// </summary>
        static readonly object authHandshakeLock = new object();
        #endregion

        #region private fields
        /// <summary>
        /// Passed as the OAEP padding flag when RSA-encrypting the symmetric key and IV in the
        /// encryption handshake.
        /// </summary>
        readonly bool oaep;
        readonly IClientChannelSink next;
        /// <summary>
        /// When false, every entry point forwards straight to the next sink with no encryption or
        /// handshake.
        /// </summary>
        readonly bool enabled;
        #endregion

        #region Constructor
        public SecureClientChannelSink(IClientChannelSink nextSink, String host, TraceSource traceSource)
            : base(host, traceSource)
        {
            this.next = nextSink;
            // The mode is read once, here, from the host's info. A later change to that info does
            // not reach an existing instance.
            SecurityMode securityMode = this.current.GetInfo(this.host, null).Mode;
            this.enabled = SecurityModeHelper.IsJalderiaNative(securityMode);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Builds the plaintext as the host's token id followed by the request body from its
        /// current position, then encrypts it with the client's symmetric settings. The token id is
        /// read on each call, so a request resent after authorization carries the new token.
        /// </summary>
        private static Stream SetupEncryptedStream(Stream requestStream, String host)
        {
            using (MemoryStream outputStream = new MemoryStream())
            {
                StreamHelper.WriteGuid(RemotingClient.Current.GetInfo(host, null).TokenId, outputStream);

                // -1 only marks a non-seekable stream and is never written back.
                long position = -1;
                if (requestStream.CanSeek)
                {
                    position = requestStream.Position;
                }
                // Copies with a 1 MiB buffer.
                requestStream.CopyTo(outputStream, 1048576);

                if (requestStream.CanSeek)
                {
                    // Restoring the position lets the same request body be read again when it is
                    // resent after a handshake or on the second attempt in ProcessMessage. For
                    // example, a 300-byte body read from 0 ends at 300 and is put back at 0.
                    requestStream.Position = position;
                }
                // Rewinds so that encryption starts at the token id and not at the end of the
                // buffer.
                outputStream.Position = 0;
                Stream encriptedStream =  outputStream.GetEncryptedStream(RemotingClient.Current.Encryption);
                return encriptedStream;
            }
        }
        /// <summary>
        /// Used by the asynchronous path: marks the headers in place, then returns the encrypted
        /// body.
        /// </summary>
        private static Stream SetupEncryptedMessage(ITransportHeaders requestHeaders, Stream requestStream, String host)
        {
            SetupEncryptedHeaders(requestHeaders);
            return SetupEncryptedStream(requestStream, host);
        }
        /// <summary>
        /// Changes the caller's header object in place, so the same headers carry the markers to
        /// the next sink and onto any resend.
        /// </summary>
        private static void SetupEncryptedHeaders(ITransportHeaders requestHeaders)
        {
            //Transaction type is SendingEncryptedMessage
            requestHeaders
                .SetValue("sc_tt", SecureTransaction.SendingEncryptedMessage)
                .SetValue("sc_tid", RemotingClient.Current.ClientId);
        }

        #region EncryptedRequest
        /// <summary>
        /// Keeps the original message, headers and plain body so the request can be re-encrypted
        /// and resent after each handshake. The constructor marks the headers right away.
        /// </summary>
        private class EncryptedRequest : AsyncProcessingState
        {
            public EncryptedRequest(IMessage requestMessage, ITransportHeaders requestHeaders, Stream requestStream)
                : base(requestMessage, requestHeaders, requestStream)
            {
                SetupEncryptedHeaders(requestHeaders);
            }

            /// <summary>
            /// Encrypts again on every call, starting from the stream's current position.
            /// </summary>
            public Stream GetEncryptedStream(String host)
            {
                return SetupEncryptedStream(Stream, host);
            }
        }
        #endregion
        #region Transaction Processing

        #region Encription Handshake
        /// <summary>
        /// Encryption handshake. It loads the server's public key, RSA-encrypts the client's
        /// symmetric key and IV into sc_sk and sc_siv, and sends them with an empty body under the
        /// original message. Anything other than EncryptionHandshakeCompleted in the reply throws
        /// HandshakeFailed. A null or empty key throws EncryptionMissingServerKey before anything
        /// is sent.
        /// </summary>
        private void ProcessEncritpionHandshake(String publicKey, IMessage msg)
        {
            if (String.IsNullOrEmpty(publicKey))
            {
                throw new JalderiaException(JalderiaErrorId.EncryptionMissingServerKey);
            }
            traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] going to encription handshake with server PKey '{1}...'", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(publicKey));
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();

            try
            {
                ITransportHeaders handshakeRequestHeaders = new TransportHeaders()
                                                        .SetValue("sc_tt", SecureTransaction.SendingSharedKey)
                                                        .SetValue("sc_tid", this.current.ClientId)
                                                        .SetValue("sc_adinfo", this.current.ClientMachineName)
                                                        ;
                // The key is expected in the RSA XML key format.
                rsa.FromXmlString(publicKey);
                handshakeRequestHeaders["sc_sk"] = Convert.ToBase64String(rsa.Encrypt(this.current.Encryption.Key, oaep));
                handshakeRequestHeaders["sc_siv"] = Convert.ToBase64String(rsa.Encrypt(this.current.Encryption.IV, oaep));
                rsa.Clear();
                using (MemoryStream emptyStream = new MemoryStream())
                {
                    ITransportHeaders responseHeaders;
                    Stream responseStream;
                    // Only the handshake headers go out here. The original request is resent
                    // afterwards by the caller.
                    this.next.ProcessMessage(msg, handshakeRequestHeaders, emptyStream, out responseHeaders, out responseStream);
                    if (responseHeaders.ReadTransactionState(traceSource, responseStream) != SecureTransaction.EncryptionHandshakeCompleted)
                    {
                        throw new JalderiaException(JalderiaErrorId.HandshakeFailed);
                    }
                    this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] completed encription handshake with server PKE {1}", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(publicKey));
                }
            }
            finally
            {
                if (rsa != null)
                {
                    ((IDisposable)rsa).Dispose();
                }
            }
        }
        #endregion

        /// <summary>
        /// Authorization handshake. It takes the token id before locking and compares it under the
        /// lock, so only the first of several concurrent callers prompts for credentials and talks
        /// to the server. The others return, and their caller resends with the token that was
        /// already obtained. Credentials are RSA-encrypted with the server's key. A reply that
        /// FinishTransaction rejects ends in HandshakeFailed, thrown after the lock is released.
        /// </summary>
        private void ProcessAuthorizationHandshake(String publicKey, IMessage msg, TokenCheckResult authenticationReason)
        {
            if (string.IsNullOrEmpty(publicKey))
            {
                throw new JalderiaException(JalderiaErrorId.EncryptionMissingServerKey);
            }
            traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] going to authorization handshake with server PKey '{1}...'", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(publicKey));
            RemotingInfo remotingInfo = this.current.GetInfo(host, traceSource);
            // For example, threads X and Y both snapshot token A. X takes the lock, finishes, and
            // the token becomes B. Y then enters, sees B differs from A, and returns without a
            // second prompt.
            Guid currentTokenId = remotingInfo.TokenId;
            // Several http sessions from clients are running concurrently and they can 
            // starts Authorization  handshake process simultaneously.
            // CredentialsProvider can requests authority interactively and invoke prompt dialog and get username/password from user
            // We do not want several user popups 
            lock (authHandshakeLock)
            {
                if (remotingInfo.TokenId != currentTokenId)
                {
                    this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] TokenId has been changed by someone else, seemed another thread already done authauthorization handshake, nothing to do", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(publicKey));
                    return;
                }
                this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}]  Token Id is the same as was -> we are the one who should perform authauthorization handshake", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(publicKey));

                using (RsaWrapper rsa = new RsaWrapper(publicKey, this.traceSource))
                {


                    ICredentialProvider credentialProvider = remotingInfo.CredentialProvider;
                    AuthorityCredentials credentials = credentialProvider.GetCredentials();
                    // Get Client machine name information to send to server 
                    String machineName = GetMachineName();

                    // The credential authority travels in clear text. User name, password, domain
                    // and machine name are each encrypted separately with the server's key.
                    ITransportHeaders handshakeRequestHeaders = new TransportHeaders()
                        .SetValue("sc_tt", SecureTransaction.SendingAuthenticationInfo)
                        .SetValue("sc_tid", this.current.ClientId)
                        .SetValue("sc_atr", authenticationReason)
                        .SetValue("sc_auth", credentials.CredentialsAuthority)
                        .SetValue("sc_un", rsa.EncryptValue(credentials.UserName))
                        .SetValue("sc_pwd", rsa.EncryptValue(credentials.Password))
                        .SetValue("sc_dmn", rsa.EncryptValue(credentials.Domain))
                        .SetValue("user_machine", rsa.EncryptValue(machineName))
                    ;
                    ITransportHeaders responseHeaders;
                    Stream responseStream;
                    // Stream.Null is sent as the body, because all handshake data travels in
                    // headers.
                    this.next.ProcessMessage(msg, handshakeRequestHeaders, Stream.Null, out responseHeaders, out responseStream);
                    // A false result leaves the using block and the lock, and falls through to the
                    // HandshakeFailed throw.
                    if (FinishTransaction(responseHeaders, responseStream, rsa))
                    {
                        return;
                    }
                }
            }
            throw new JalderiaException(JalderiaErrorId.HandshakeFailed);
        }

        /// <summary>
        /// Accepts AuthenticationHandshakeCompleted or SspiHandshakeComplete and returns false for
        /// any other state. On success the reply must carry sc_prms. Its body is decrypted with the
        /// symmetric key, not RSA, and the first value read is the new token id. An empty token
        /// throws AuthenticationFailed. Token and permission are stored on the host info only when
        /// the token differs from the stored one.
        /// </summary>
        private bool FinishTransaction(ITransportHeaders responseHeaders, Stream responseStream, RsaWrapper rsa)
        {
            SecureTransaction currentTransaction = responseHeaders.ReadTransactionState(traceSource, responseStream);
            if (currentTransaction == SecureTransaction.AuthenticationHandshakeCompleted ||
                currentTransaction == SecureTransaction.SspiHandshakeComplete)
            {
                this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] completed authorization handshake with server PKE {1}", this.current.GetLogId(), CryptoHelper.GetPkeyLogId(rsa.publicKey));

                Permission clientPermission;
                if (!responseHeaders.TryGetValueFromHeader("sc_prms", traceSource, out clientPermission))
                {
                    this.traceSource.TraceMessage(TraceEventType.Error, "[ClientSink  {0}] Authentication failed. Cannot get permission from server response, throw", this.current.GetLogId());
                    throw new JalderiaException(JalderiaErrorId.AuthenticationFailed);
                }
                Stream decryptedStream = responseStream.GetDecryptedStream(this.current.Encryption);
                Guid newClientTokenGuid = decryptedStream.ReadGuid();
                var remotingInfo = this.current.GetInfo(host, null);
                if (newClientTokenGuid == Guid.Empty)
                {
                    this.traceSource.TraceMessage(TraceEventType.Error, "[ClientSink  {0}] Authentication failed. There is empty token id in server response, throw", this.current.GetLogId());
                    throw new JalderiaException(JalderiaErrorId.AuthenticationFailed);
                }
                // Permission is replaced only together with a new token. An unchanged token keeps
                // the old permission.
                if (newClientTokenGuid != remotingInfo.TokenId)
                {
                    this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] New client token guid has been read/accepted from server response with client permission '{1}'. ", this.current.GetLogId(), clientPermission);
                    remotingInfo.TokenId = newClientTokenGuid;
                    remotingInfo.Permission = clientPermission;
                }
                else
                {
                    this.traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] New client token the same as old, nothing to do", this.current.GetLogId());
                }
                decryptedStream.Close();
                return true;
            }
            return false;
        }
        /// <summary>
        /// Decrypts only when the reply state is SendingEncryptedResult. Any other state yields
        /// null, and the caller decides whether to retry or fall back.
        /// </summary>
        private Stream DecryptResponse(Stream responseStream, ITransportHeaders responseHeaders)
        {
            if (responseHeaders.ReadTransactionState(this.traceSource, responseStream) == SecureTransaction.SendingEncryptedResult)
            {
                return DecryptResponse(responseStream);
            }
            // We were instructed to send some header information about current state, 
            // but receiving response without "Sec Transaction Type" header.
            // Postpone transaction handling to the level of async prosessing
            return null;
        }
        /// <summary>
        /// A decryption failure is traced as a warning and turned into null. The source stream is
        /// closed only when decryption succeeds.
        /// </summary>
        private Stream DecryptResponse(Stream responseStream)
        {
            try
            {
                Stream result = responseStream.GetDecryptedStream(this.current.Encryption);
                responseStream.Close();
                return result;
            }
            catch (Exception e)
            {
                this.traceSource.TraceMessage(TraceEventType.Warning, "[ClientSink  {0}] Error decrypting response stream: {1}", this.current.GetLogId(), e.Message);
            }
            return null;
        }

        /// <summary>
        /// One full attempt: send encrypted, let ProcessTransaction answer any handshake request,
        /// then decrypt. Returns true only when a decrypted body came back, and responseStream then
        /// holds that body.
        /// </summary>
        private bool ProcessEncryptedMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
        {

            EncryptedRequest encryptedRequest = new EncryptedRequest(msg, requestHeaders, requestStream);

            this.SendToServerAndGetResponse(encryptedRequest, out responseHeaders, out responseStream);
            SecureTransaction currentTransaction = responseHeaders.ReadTransactionState(traceSource, responseStream);
            // This may replace responseHeaders and responseStream with those of a resend.
            this.ProcessTransaction(encryptedRequest, currentTransaction, ref responseHeaders, ref responseStream);
            responseStream = this.DecryptResponse(responseStream, responseHeaders);
            return responseStream != null;
        }
        private void SendToServerAndGetResponse(EncryptedRequest encryptedRequest, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            // Each send re-encrypts the stored plain body, picking up whatever token id the
            // handshakes have just stored.
            this.next.ProcessMessage(encryptedRequest.Message, encryptedRequest.Headers, encryptedRequest.GetEncryptedStream(host), out responseHeaders, out responseStream);
        }
        /// <summary>
        /// State machine over the server's reply. EncriptionHandshakeRequired runs the key exchange
        /// and resends. If the resend answers AuthenticationRequired, control continues into the
        /// authorization case, which runs that handshake and resends again. SendingEncryptedResult
        /// does nothing. AccessDenied throws AccessDenied, and any other state throws
        /// AuthenticationFailed. The state after a resend is not checked here; DecryptResponse
        /// judges it.
        /// </summary>
        private void ProcessTransaction(EncryptedRequest originalRequiest,
                                            SecureTransaction currentTransaction,
                                            ref ITransportHeaders responseHeaders,
                                            ref Stream responseStream)
        {
            switch (currentTransaction)
            {
                case SecureTransaction.EncriptionHandshakeRequired:
                    {
                        traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] get server response {1}, go to encription handshake", this.current.GetLogId(), SecureTransaction.EncriptionHandshakeRequired);
                        // sc_pk carries the key for the encryption handshake; the authorization
                        // case uses sc_apk.
                        var publicKey = responseHeaders.ReadString("sc_pk");
                        ProcessEncritpionHandshake(publicKey, originalRequiest.Message);
                        this.SendToServerAndGetResponse(originalRequiest, out responseHeaders, out responseStream);
                        //after server gets encriptionkey, He must request for clientKey 
                        if (responseHeaders.ReadTransactionState(this.traceSource, responseStream) != SecureTransaction.AuthenticationRequired)
                        {
                            // Any other state after the resend is left in responseHeaders for the
                            // caller to judge.
                            break;
                        }
                        traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] during ProcessEncritpionHandshake get server response ' SecureTransaction.AuthenticationRequired', go to authorization handshake", this.current.GetLogId());
                    }
                    goto case SecureTransaction.AuthenticationRequired;
                case SecureTransaction.AuthenticationRequired:
                    {
                        TokenCheckResult authenticationReason;
                        // The reason read here is echoed back to the server as sc_atr in the
                        // authorization handshake.
                        responseHeaders.TryGetValueFromHeader("sc_atr", traceSource, out authenticationReason);
                        traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] get server response 'AuthenticationRequired', reason is '{1}':'{2}', go to authorization handshake. ",
                                                 this.current.GetLogId(), authenticationReason,
                                                 responseHeaders.ReadString("sc_adinfo"));
                        var handshakeKey = responseHeaders.ReadString("sc_apk");
                        ProcessAuthorizationHandshake(handshakeKey, originalRequiest.Message, authenticationReason);
                        this.SendToServerAndGetResponse(originalRequiest, out responseHeaders, out responseStream);
                    }
                    break;
                case SecureTransaction.AccessDenied:
                    String accessGrantingError = responseHeaders.ReadString("sc_adinfo");
                    traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] get server 'AccessDenied' response, {1}. Throw exception", this.current.GetLogId(), String.IsNullOrEmpty(accessGrantingError) ? "No additional information" : accessGrantingError);
                    throw new JalderiaException(JalderiaErrorId.AccessDenied);
                default:
                    accessGrantingError = responseHeaders.ReadString("sc_adinfo");
                    traceSource.TraceMessage(TraceEventType.Information, "[ClientSink  {0}] get server '{1}' mb some weird unexpected things happened {2}. Throw exception", this.current.GetLogId(), currentTransaction, String.IsNullOrEmpty(accessGrantingError) ? "No additional information" : accessGrantingError);
                    throw new JalderiaException(JalderiaErrorId.AuthenticationFailed);
                // Nothing to do here; DecryptResponse decrypts the body afterwards.
                case SecureTransaction.SendingEncryptedResult:
                    break;
            }
        }

        #endregion

        #endregion

        #region Process non-async request
        /// <summary>
        /// With encryption off, the call passes straight through. Otherwise it makes up to two
        /// attempts. The second runs only for a seekable stream, rewound to where it began. On
        /// success, any dbg_time header is copied into CallContext as DebugDuration. If both
        /// attempts fail, or the stream cannot seek, it throws SecureMessageProcessingFailed. On
        /// this path the caller's request stream is closed whether the call succeeds or throws.
        /// </summary>
        public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream, out ITransportHeaders responseHeaders, out Stream responseStream)
        {
            if (!this.enabled)
            {
                next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
                return;
            }

            try
            {
                // -1 is never applied, because a non-seekable stream leaves the loop before
                // rewinding.
                long posBeforeProcessing = requestStream.CanSeek ? requestStream.Position : -1;
                for (int tries = 0; tries < 2; tries++)
                {
                    if (ProcessEncryptedMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream))
                    {
                        String debugTime = responseHeaders.ReadString("dbg_time");
                        if (!String.IsNullOrWhiteSpace(debugTime))
                        {
                            CallContext.SetData("DebugDuration", debugTime);
                        }
                        return;
                    }
                    if (!requestStream.CanSeek)
                    {
                        break;
                    }
                    requestStream.Position = posBeforeProcessing;
                }

                this.traceSource.TraceMessage(TraceEventType.Warning, "[ClientSink  {0}] Something wrong, cannot process message for {1} attempts. Throw", this.current.GetLogId(), 2);
                throw new JalderiaException(JalderiaErrorId.SecureMessageProcessingFailed);
            }
            finally
            {
                requestStream.Close();
            }
        }
        #endregion

        #region ISecureClientChannelSink
        public IClientChannelSink NextChannelSink
        {
            get { return this.next; }
        }

        #region IClientChannelSinkBase
        /// <summary>
        /// Process messages synchronously
        /// This sink does neither processing on the request, nor on the headers in the synchronous case 
        /// as all keys are exchanged via transport headers
        /// </summary>
        public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
        {
            // Returning null means this sink supplies no request stream of its own, as the
            // remoting sink contract allows.
            return null;
        }
        #endregion //IClientChannelSinkBase
        #region IClientChannelSink - AsyncProcessing
        /// <summary>
        /// Asynchronous send. It saves the message, headers and plain body as state, tags the
        /// headers, encrypts the body, and pushes itself so the response comes back to
        /// AsyncProcessResponse with that state. The plain body stays open, because the response
        /// handler may need to resend it synchronously.
        /// </summary>
        public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
        {
            if (!enabled)
            {
                this.next.AsyncProcessRequest(sinkStack, msg, headers, stream);
                return;
            }
            // The stream is passed by ref, so the state constructor may replace the local stream.
            // The encrypted body is then built from whatever stream it holds afterwards.
            AsyncProcessingState asyncState = new AsyncProcessingState(msg, headers, ref stream);

            Stream encryptedStream = SecureClientChannelSink.SetupEncryptedMessage(headers, stream, host);

            sinkStack.Push(this, asyncState);
            this.next.AsyncProcessRequest(sinkStack, msg, headers, encryptedStream);
            //NOTE: Don't close the original stream here.
        }
        /// <summary>
        /// Handles the reply like a synchronous attempt: read the state, run any handshakes with a
        /// resend, then decrypt. A null decrypted body throws AuthenticationFailed. Any
        /// JalderiaException from that work leads to a full synchronous ProcessMessage retry with
        /// the saved request, while other exceptions propagate. The saved plain stream is closed in
        /// every case, and the final headers and stream go up the response sink stack.
        /// </summary>
        public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, Object state, ITransportHeaders responseHeaders, Stream responseStream)
        {
            if (!this.enabled)
            {
                sinkStack.AsyncProcessResponse(responseHeaders, responseStream);
                return;
            }
            AsyncProcessingState asyncState = (AsyncProcessingState)state;
            try
            {
                try
                {
                    SecureTransaction currentTransaction = GetCurrentTransaction(responseHeaders, responseStream);
                    // Rebuilding the request from the saved state tags the headers again, so a
                    // resend carries the markers.
                    EncryptedRequest encryptedRequest = new EncryptedRequest(asyncState.Message, asyncState.Headers, asyncState.Stream);
                    ProcessTransaction(encryptedRequest, currentTransaction, ref responseHeaders, ref responseStream);
                    Stream asyncResponseStream = DecryptResponse(responseStream, responseHeaders);
                    if (asyncResponseStream == null)
                    {
                        if (responseHeaders != null)
                        {
                            SecureTransaction transactionState;
                            if ((transactionState = responseHeaders.ReadTransactionState(this.traceSource, responseStream)) !=
                                SecureTransaction.SendingEncryptedResult)
                            {
                                this.traceSource.TraceMessage(TraceEventType.Warning, "[ClientSink  {0}] Wrong transaction state at the end of async processing the original request '{1}'. Throw to retry synchronous processing", this.current.GetLogId(), transactionState);
                                throw new JalderiaException(JalderiaErrorId.AuthenticationFailed);
                            }
                        }
                        this.traceSource.TraceMessage(TraceEventType.Warning, "[ClientSink  {0}] Empty decrypted stream at the end of async processing the original request. Throw to retry synchronous processing", this.current.GetLogId());
                        throw new JalderiaException(JalderiaErrorId.AuthenticationFailed);
                    }
                    responseStream = asyncResponseStream;
                }
                catch (JalderiaException jalderiaException)
                {
                    this.traceSource.TraceException(TraceEventType.Warning, jalderiaException, "[ClientSink  {0}] Get error while AsyncProcessResponse -> try the same in synchronous manner", this.current.GetLogId());
                    // Going to retry async process or pass back response in synchronous manner,
                    // but either way nextSink.AsyncProcessResponse must be skipped
                    // Note:Restrictions to retry request: if original input strem cannot be seek, 
                    //      no retry for this request.
                    try
                    {
                        // A successful retry replaces both responseHeaders and responseStream, so
                        // the caller gets the synchronous result.
                        this.ProcessMessage(asyncState.Message, asyncState.Headers, asyncState.Stream, out responseHeaders, out responseStream);                        
                    }
                    catch (Exception e2)
                    {
                        // The state is read from the request headers only for the trace message
                        // before rethrowing.
                        SecureTransaction transactionState = CryptoHelper.ReadTransactionState(asyncState.Headers, null, null);
                        this.traceSource.TraceException(TraceEventType.Warning, e2, "[ClientSink  {0}] Get error on synchronous retry of async process '{1}'. Throw", this.current.GetLogId(), transactionState);
                        throw;
                    }
                }
            }
            finally
            {
                // Closed here because AsyncProcessRequest left the plain body open for possible
                // resends.
                asyncState.Stream.Close(); 
            }
            // A null stream is only traced; it is still handed up the stack.
            if (responseStream == null)
            {
                this.traceSource.TraceMessage(TraceEventType.Warning, "[ClientSink  {0}] ACHTUNG AsyncProcessResponse -> call next async on the stack, but stream is null, current transaction is '{1}'", this.current.GetLogId(), responseHeaders.ReadTransactionState(this.traceSource));
            }
            sinkStack.AsyncProcessResponse(responseHeaders, responseStream);
        }
        #endregion //IClientChannelSink
        #endregion //ISecureClientChannelSink
    }
}
