/*
 * Server-side remoting channel sink that takes each client through two handshakes before passing
 * its calls on. First the client sends a symmetric key and IV encrypted with this sink's RSA
 * public key. It then sends RSA-encrypted credentials that are exchanged for a token, and only
 * after that does it send messages encrypted with the symmetric key. ProcessMessage reads the
 * client id and transaction state from the request headers, looks up the client's EncriptionToken
 * in the connection cache and dispatches to one handler per state. Handlers reply with small
 * responses whose "sc_tt" header names the next state, and any exception becomes an error reply
 * through SendErrorToClient.
 */
namespace Jalderia.Common.Security
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Messaging;
    using System.Security.Cryptography;

    using Jalderia.Base;
    using Jalderia.Base.Errors;
    using Jalderia.Base.Tracing;
    using Jalderia.Common.Security.Helpers;

    public class SecureServerChannelSink : BaseSecureServerChannelSink, IServerChannelSink
    {
        /// <summary>
        /// Per-client symmetric providers keyed by client id; entries are added by
        /// ProcessEncriptionHandshakeResponse and looked up at the start of every ProcessMessage
        /// call.
        /// </summary>
        private readonly TokenCacheEncription connectionsCache;

        private readonly RsaWrapper rsa;

        private readonly ITokens tokenService;

        private readonly TraceSource traceSource;

        /// <summary>
        /// Passed by reference to TraceException whenever ProcessMessage catches a failure, so that
        /// call can keep state between failures; lastResponseError plays the same role for token
        /// lookup failures.
        /// </summary>
        private string lastException = "";

        private string lastResponseError = "";

        public SecureServerChannelSink(IServerChannelSink nextSink, ITokens tokenService, TraceSource trace)
        {
            // One 1024-bit RSA key pair is generated per sink instance and shared by all its
            // clients; its public key is what SendEmptyToClient hands out, and every RSA
            // decryption in this class uses it.
            rsa = new RsaWrapper(new RSACryptoServiceProvider(1024), trace);
            traceSource = trace;
            this.tokenService = tokenService;
            connectionsCache = new TokenCacheEncription(trace);
            NextChannelSink = nextSink;
        }

        public ServerProcessing ProcessMessage(
            IServerChannelSinkStack sinkStack, 
            IMessage requestMsg, 
            ITransportHeaders requestHeaders, 
            Stream requestStream, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            // Guid.Empty is passed as the fallback value, and the resulting id is used as the
            // cache key whatever it is.
            Guid clientId = CryptoHelper.ReadGuid(requestHeaders, "sc_tid", Guid.Empty);
            SecureTransaction transState = CryptoHelper.ReadTransactionState(requestHeaders, traceSource);
            EncriptionToken cci;
            // The lookup runs before the switch so the finally block knows whether to release the
            // token; cci is still passed to the authentication handler when hasToken is false,
            // where ThrowIfNull turns a null token into CommonServerInvalidTransaction.
            bool hasToken = connectionsCache.TryGetToken(clientId, out cci);
            // Pushed before dispatch and popped in finally, so the stack stays balanced whether a
            // handler returns or throws.
            sinkStack.Push(this, null);
            try
            {
                switch (transState)
                {
                    // The shared-key stage needs no cached token, because it is the step that
                    // creates one.
                    case SecureTransaction.SendingSharedKey:
                        return this.ProcessEncriptionHandshakeResponse(
                            clientId, requestHeaders, out responseMsg, out responseHeaders, out responseStream);
                    case SecureTransaction.SendingAuthenticationInfo:
                        return this.ProcessAuthenticationHandshakeResponse(cci, requestHeaders, out responseMsg, out responseHeaders, out responseStream);
                    case SecureTransaction.SendingEncryptedMessage:
                        if (hasToken)
                        {
                            return this.ProcessEncryptedMessage(cci, sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);
                        }

                        // An encrypted message from a client with no cached provider gets no
                        // error; it gets a reply asking it to restart with the encryption
                        // handshake, which carries the RSA public key.
                        return this.RequestEncriptionHandshake(out responseMsg, out responseHeaders, out responseStream, clientId);
                    case SecureTransaction.Uninitialized:
                        traceSource.TraceMessage(
                            TraceEventType.Error,
                            "Server requires a secure connection for this client '{0}, throw",
                            clientId);
                        throw new JalderiaException(JalderiaErrorId.CommonServerConnectionNotSecure);
                    default:
                        // Both branches throw; the presence of the __CustomErrorsEnabled header
                        // only lowers the trace level from Error to Warning.
                        TraceEventType evType = requestHeaders["__CustomErrorsEnabled"] != null ?
                                                    TraceEventType.Warning : TraceEventType.Error;
                        traceSource.TraceMessage(evType, "Invalid request from client '{0}': '{1}', throw; stack trace:\n{2}", clientId, transState, Environment.StackTrace);
                        throw new JalderiaException(JalderiaErrorId.CommonServerInvalidTransaction);
                }
            }
            catch (Exception ex)
            {
                // Traced only at Information level because the exception is not rethrown; the
                // client receives an error response and the caller sees a normal ServerProcessing
                // value.
                traceSource.TraceException(
                    TraceEventType.Information,
                    ex,
                    ref this.lastException,
                    "Catch exception while process message '{0}' for client '{1}' hasToken = '{2}' , Sending error to him ",
                    transState,
                    clientId,
                    hasToken);

                return this.SendErrorToClient(requestMsg, out responseMsg, out responseHeaders, out responseStream, ex);
            }
            finally
            {
                sinkStack.Pop(this);

                // hasToken was computed before dispatch, so a token added to the cache during this
                // call by the shared-key handler is not released here.
                if (hasToken)
                {
                    cci.Release();
                }
            }
        }

        private ServerProcessing RequestEncriptionHandshake(
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream, 
            Guid tId)
        {
            ServerProcessing result = this.SendEmptyToClient(
                SecureTransaction.EncriptionHandshakeRequired, 
                out responseMsg, 
                out responseHeaders, 
                out responseStream);

            traceSource.TraceMessage(TraceEventType.Information,
                "Server receive encrypted message from unknown client '{0}'. Handshake required", tId);
            return result;
        }

        /// <summary>
        /// Second handshake stage: decrypts the credentials with the RSA private key, asks the
        /// token service for a token and returns its id encrypted with the client's symmetric
        /// provider.
        /// </summary>
        private ServerProcessing ProcessAuthenticationHandshakeResponse(
            EncriptionToken encriptionToken, 
            ITransportHeaders requestHeaders, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            this.ThrowIfNull(encriptionToken);
            traceSource.TraceMessage(
                TraceEventType.Information, 
                "Enter processing authentication handshake response for clientId '{0}'", 
                encriptionToken.GetLogId());
            Token token;
            string userName = rsa.DecryptValue(requestHeaders, CommonHeaders.Username);
            string password = rsa.DecryptValue(requestHeaders, CommonHeaders.Password);
            string domain = rsa.DecryptValue(requestHeaders, CommonHeaders.Domain);
            string clientMachineName = rsa.DecryptValue(requestHeaders, CommonHeaders.UserMachineName);
            string lId = encriptionToken.GetShortLogId();
            if (lId.Contains("Console")) 
            {
                // В отладке запросы на аутентификацию приходят от нескольких разных потоков, хотя ClientId у них один.
                // И в зависимости от тайминга это может привести к "Expected AuthenticationHandshakeRequired transaction state".
                // Здесь ClientMachineName модифицирую, чтобы этого не происходило.
                clientMachineName += "_Console";
            }

            // Password is checked before user name, so a request missing both reports
            // CommonServerSecurePasswordEmpty; domain may be null, which is why the traces below
            // substitute an empty string.
            if (string.IsNullOrEmpty(password))
            {
                throw new JalderiaException(JalderiaErrorId.CommonServerSecurePasswordEmpty);
            }

            if (string.IsNullOrEmpty(userName))
            {
                throw new JalderiaException(JalderiaErrorId.CommonServerSecureUserNameEmpty);
            }

            try
            {
                TokenCheckResult prevResult;
                bool isTokenExchange = false;
                // A previous check result of Expired marks this handshake as a token renewal, and
                // that flag is passed to GetToken as isTokenExchange.
                if (CryptoHelper.TryGetValueFromHeader(requestHeaders, "sc_atr", this.traceSource, out prevResult) &&
                    prevResult == TokenCheckResult.Expired)
                {
                    isTokenExchange = true;
                    traceSource.TraceMessage(TraceEventType.Information, "The reason of handshake is token renewal, don't create event about this");
                }

                AuthorityType authority;
                if (!CryptoHelper.TryGetValueFromHeader(requestHeaders, "sc_auth", this.traceSource, out authority))
                {
                    // Without an "sc_auth" header both the Workgroup and Ads flags are requested.
                    authority = AuthorityType.Workgroup | AuthorityType.Ads;
                }

                token = this.tokenService.GetToken(domain, userName, password, isTokenExchange, authority, clientMachineName);
                this.traceSource.TraceMessage(
                    TraceEventType.Information, 
                    "Authentication handshake completed, successfully get private token for user "
                    + "'{0}\\{1}' client '{2}'; ClientMachineName = '{3}'", 
                    domain ?? string.Empty, 
                    userName, 
                    encriptionToken.GetLogId(), 
                    clientMachineName);

                // A null token is rejected inside the try, so it is traced by the catch below and
                // rethrown like any other failure.
                if (token == null)
                {
                    traceSource.TraceMessage(TraceEventType.Error, "Something goes wrong, token is NULL, throw");
                    throw new JalderiaException(JalderiaErrorId.CommonTokenIsNull);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceException(
                    TraceEventType.Warning, 
                    ex, 
                    ref this.lastResponseError, 
                    "Error occured while get token for user '{0}' domain '{1}'", 
                    userName, 
                    domain ?? string.Empty);

                // The rethrow reaches ProcessMessage's catch, which turns it into an error
                // response for the client.
                throw;
            }

            return this.TokenCreated(token, encriptionToken, out responseMsg, out responseHeaders, out responseStream, SecureTransaction.AuthenticationHandshakeCompleted);
        }

        /// <summary>
        /// Replies with the transaction state and the token's Permission in headers, and the
        /// token's Id in the body, encrypted with the client's provider; the client therefore needs
        /// the key from the first handshake to read it.
        /// </summary>
        private ServerProcessing TokenCreated(
            Token token, 
            EncriptionToken encriptionToken, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream, 
            SecureTransaction transaction)
        {
            responseHeaders = new TransportHeaders().SetValue(
                "sc_tt", transaction).SetValue("sc_prms", token.Permission);
            responseMsg = null;
            var memstream = new MemoryStream();
            StreamHelper.WriteGuid(token.Id, memstream);
            // Rewound to the start so encryption reads the Guid just written rather than the empty
            // tail of the stream.
            memstream.Position = 0;
            responseStream = CryptoHelper.GetEncryptedStream(memstream, encriptionToken.Provider);
            return ServerProcessing.Complete;
        }

        /// <summary>
        /// First handshake stage: the client sends the symmetric key and IV encrypted with this
        /// sink's RSA public key, and the decrypted values become a new cache entry for clientId
        /// with an empty response body.
        /// </summary>
        private ServerProcessing ProcessEncriptionHandshakeResponse(
            Guid clientId, 
            ITransportHeaders requestHeaders, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            string stringIv = CryptoHelper.ReadString(requestHeaders, "sc_siv");
            string stringKey = CryptoHelper.ReadString(requestHeaders, "sc_sk");
            string clientMachineNameInfo = CryptoHelper.ReadString(requestHeaders, "sc_adinfo");
            // The key is validated before the IV, and both must be present before any RSA
            // decryption is attempted.
            if (string.IsNullOrEmpty(stringKey))
            {
                traceSource.TraceMessage(TraceEventType.Error, "Expected shared key from client {0} is emtpy, throw", clientMachineNameInfo);
                throw new JalderiaException(JalderiaErrorId.CommonServerInvalidTransaction); // wrong data
            }

            if (string.IsNullOrEmpty(stringIv))
            {
                // wrong data
                traceSource.TraceMessage(TraceEventType.Error, "Expected shared IV from client {0} is emtpy, throw", clientMachineNameInfo);
                throw new JalderiaException(JalderiaErrorId.CommonServerInvalidTransaction);
            }

            // get key and iv
            SymmetricAlgorithm provider = CryptoHelper.GetNewSymmetricProvider("AES");
            provider.Key = rsa.DecryptStringToByte(stringKey);
            provider.IV = rsa.DecryptStringToByte(stringIv);

            traceSource.TraceMessage(
                TraceEventType.Information,
                "Encription handshake completed. Add new client connection with id '{0}':{1}", 
                clientId, 
                clientMachineNameInfo);

            // The boolean result of TryAddToken is not checked, and the success response is sent
            // either way.
            this.connectionsCache.TryAddToken(new EncriptionToken(clientId, provider, clientMachineNameInfo));
            responseHeaders = new TransportHeaders().SetValue("sc_tt", SecureTransaction.EncryptionHandshakeCompleted);
            responseMsg = null;
            responseStream = new MemoryStream();
            return ServerProcessing.Complete;
        }

        /// <summary>
        /// Decrypts the request, takes its leading Guid as the authentication id, exposes it and
        /// the client's log ids as request headers, and forwards the rest of the plaintext to the
        /// next sink.
        /// </summary>
        private ServerProcessing ProcessEncryptedMessage(
            EncriptionToken cci, 
            IServerChannelSinkStack sinkStack, 
            IMessage requestMsg, 
            ITransportHeaders requestHeaders, 
            Stream requestStream, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream)
        {
            Stream decryptedStream = CryptoHelper.GetDecryptedStream(requestStream, cci.Provider);
            // The authentication id must be the first bytes of the plaintext; everything after it
            // is the message body the next sink receives.
            Guid authId = StreamHelper.ReadGuid(decryptedStream);
            requestHeaders.SetValue("sc_aid", authId).SetValue("sc_ci", cci.GetLogId()).SetValue("sc_sinf", cci.GetShortLogId());

            using (var memstream = new MemoryStream())
            {
                // again make a local copy
                decryptedStream.CopyTo(memstream, 1024 * 1024);
                memstream.Position = 0;
                requestStream.Close();
                ServerProcessing result = this.NextChannelSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, memstream, out responseMsg, out responseHeaders, out responseStream);

                // A downstream sink signals an authorization outcome by setting "sc_att" on the
                // request headers; its response is then replaced by an empty reply carrying that
                // state, and "sc_atr" is copied across so the client can learn the reason.
                if (requestHeaders["sc_att"] != null)
                {
                    // An unparseable value falls back to SecureTransaction.UnknownIdentifier.
                    SecureTransaction autType = CryptoHelper.GetEnumValue(requestHeaders, "sc_att", SecureTransaction.UnknownIdentifier, traceSource);
                    this.traceSource.TraceMessage(
                        TraceEventType.Information,
                        "Server secure sink recognize authorization sink response {0}, send to client '{1}'",
                        autType,
                        cci.GetLogId());
                    result = this.SendEmptyToClient(autType, out responseMsg, out responseHeaders, out responseStream, requestHeaders["sc_adinfo"] as string);
                    responseHeaders["sc_atr"] = requestHeaders["sc_atr"];

                    // The authorization headers are cleared from the request header collection
                    // once their values have been copied into the reply.
                    requestHeaders["sc_att"] = null;
                    requestHeaders["sc_apk"] = null;
                    requestHeaders["sc_aid"] = null;
                }
                else
                {
                    // On the normal path the next sink's response is encrypted with the same
                    // provider used for the request, and the plaintext response stream is closed
                    // after wrapping.
                    responseHeaders.SetValue("sc_tt", SecureTransaction.SendingEncryptedResult);
                    Stream encryptedResult = CryptoHelper.GetEncryptedStream(responseStream, cci.Provider);
                    responseStream.Close();
                    responseStream = encryptedResult;
                }

                return result;
            }
        }

        private void ThrowIfNull(EncriptionToken encriptionToken)
        {
            if (encriptionToken == null)
            {
                // The ArgumentNullException is wrapped so callers see the same
                // CommonServerInvalidTransaction error id as other malformed handshakes.
                throw new JalderiaException(new ArgumentNullException("encriptionToken"), JalderiaErrorId.CommonServerInvalidTransaction);
            }
        }

        /// <summary>
        /// Builds a reply with an empty body and the given state in "sc_tt", adding "sc_adinfo"
        /// only when info is non-empty. The RSA public key goes under "sc_pk" for
        /// EncriptionHandshakeRequired and under "sc_apk" for AuthenticationRequired and
        /// TokenExpired. For example, TokenExpired yields headers "sc_tt" and "sc_apk", while
        /// AuthenticationHandshakeRequired and any other state yield only "sc_tt".
        /// </summary>
        private ServerProcessing SendEmptyToClient(
            SecureTransaction transactType, 
            out IMessage responseMsg, 
            out ITransportHeaders responseHeaders, 
            out Stream responseStream, 
            string info = null)
        {
            responseMsg = null;
            responseStream = new MemoryStream();
            responseHeaders = new TransportHeaders().SetValue("sc_tt", transactType);
            if (!string.IsNullOrEmpty(info))
            {
                responseHeaders["sc_adinfo"] = info;
            }

            switch (transactType)
            {
                case SecureTransaction.EncriptionHandshakeRequired:
                    responseHeaders["sc_pk"] = rsa.GetPublicKey();
                    break;
                case SecureTransaction.AuthenticationHandshakeRequired:
                    break;
                case SecureTransaction.AuthenticationRequired:
                case SecureTransaction.TokenExpired:
                    responseHeaders["sc_apk"] = rsa.GetPublicKey();
                    break;
            }

            return ServerProcessing.Complete;
        }
    }
}
