namespace Jalderia.Common.Security
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.Remoting.Channels;
    using System.Runtime.Remoting.Messaging;

    using Jalderia.Base;
    using Jalderia.Base.Errors;
    using Jalderia.Base.Tracing;
    using Jalderia.Common.Security.Helpers;

    /// <summary>
    /// Server side of the Microsoft-based mode. The transport authenticates the connection, so
    /// the credentials come in plain headers and the messages are not encrypted: each request
    /// stream starts with the client's token id, as MicrosoftBasedSecureClientChannelSink writes it.
    /// </summary>
    public class MicrosoftBasedSecureServerChannelSink : BaseSecureServerChannelSink, IServerChannelSink
    {
        private readonly ITokens tokenService;

        private readonly TraceSource traceSource;

        private string lastException = "";

        public MicrosoftBasedSecureServerChannelSink(IServerChannelSink nextSink, ITokens tokenService, TraceSource trace)
        {
            traceSource = trace;
            this.tokenService = tokenService;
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
            Guid clientId = CryptoHelper.ReadGuid(requestHeaders, CommonHeaders.TransactionId, Guid.Empty);
            SecureTransaction transState = CryptoHelper.ReadTransactionState(requestHeaders, traceSource);
            sinkStack.Push(this, null);
            try
            {
                switch (transState)
                {
                    case SecureTransaction.SendingAuthenticationInfo:
                        return this.ProcessAuthenticationInfo(clientId, requestHeaders, out responseMsg, out responseHeaders, out responseStream);
                    case SecureTransaction.SendingEncryptedMessage:
                        return this.ProcessSecuredMessage(clientId, sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);
                    case SecureTransaction.Uninitialized:
                        traceSource.TraceMessage(TraceEventType.Error, "Server requires a secure connection for this client '{0}, throw", clientId);
                        throw new JalderiaException(JalderiaErrorId.CommonServerConnectionNotSecure);
                    default:
                        traceSource.TraceMessage(TraceEventType.Error, "Invalid request from client '{0}': '{1}', throw", clientId, transState);
                        throw new JalderiaException(JalderiaErrorId.CommonServerInvalidTransaction);
                }
            }
            catch (Exception ex)
            {
                traceSource.TraceException(TraceEventType.Information, ex, ref this.lastException,
                    "Catch exception while process message '{0}' for client '{1}', Sending error to him ", transState, clientId);
                return this.SendErrorToClient(requestMsg, out responseMsg, out responseHeaders, out responseStream, ex);
            }
            finally
            {
                sinkStack.Pop(this);
            }
        }

        private ServerProcessing ProcessAuthenticationInfo(
            Guid clientId,
            ITransportHeaders requestHeaders,
            out IMessage responseMsg,
            out ITransportHeaders responseHeaders,
            out Stream responseStream)
        {
            string userName = requestHeaders.ReadString(CommonHeaders.Username);
            string password = requestHeaders.ReadString(CommonHeaders.Password);
            string domain = requestHeaders.ReadString(CommonHeaders.Domain);
            string clientMachineName = requestHeaders.ReadString(CommonHeaders.UserMachineName);

            if (string.IsNullOrEmpty(userName))
            {
                throw new JalderiaException(JalderiaErrorId.CommonServerSecureUserNameEmpty);
            }

            TokenCheckResult prevResult;
            bool isTokenExchange = requestHeaders.TryGetValueFromHeader(CommonHeaders.AuthTransactionReason, traceSource, out prevResult)
                                   && prevResult == TokenCheckResult.Expired;
            AuthorityType authority;
            if (!requestHeaders.TryGetValueFromHeader(CommonHeaders.UserAuthorityType, traceSource, out authority))
            {
                authority = AuthorityType.Workgroup | AuthorityType.Ads;
            }

            Token token = this.tokenService.GetToken(domain, userName, password, isTokenExchange, authority, clientMachineName);
            if (token == null)
            {
                traceSource.TraceMessage(TraceEventType.Error, "Something goes wrong, token is NULL, throw");
                throw new JalderiaException(JalderiaErrorId.CommonTokenIsNull);
            }
            traceSource.TraceMessage(TraceEventType.Information, "Authentication handshake completed for user '{0}\\{1}' client '{2}'",
                domain ?? string.Empty, userName, clientId);

            responseHeaders = new TransportHeaders()
                .SetValue(CommonHeaders.Transaction, SecureTransaction.AuthenticationHandshakeCompleted)
                .SetValue(CommonHeaders.Permission, token.Permission);
            responseMsg = null;
            var memstream = new MemoryStream();
            StreamHelper.WriteGuid(token.Id, memstream);
            memstream.Position = 0;
            responseStream = memstream;
            return ServerProcessing.Complete;
        }

        private ServerProcessing ProcessSecuredMessage(
            Guid clientId,
            IServerChannelSinkStack sinkStack,
            IMessage requestMsg,
            ITransportHeaders requestHeaders,
            Stream requestStream,
            out IMessage responseMsg,
            out ITransportHeaders responseHeaders,
            out Stream responseStream)
        {
            Guid authId = StreamHelper.ReadGuid(requestStream);
            requestHeaders.SetValue(CommonHeaders.AuthenticationId, authId)
                          .SetValue(CommonHeaders.CallerInfo, clientId)
                          .SetValue(CommonHeaders.CallerShortInfo, clientId);

            ServerProcessing result = this.NextChannelSink.ProcessMessage(sinkStack, requestMsg, requestHeaders, requestStream, out responseMsg, out responseHeaders, out responseStream);

            SecureTransaction autType;
            if (requestHeaders.TryGetValueFromHeader(CommonHeaders.AuthTransaction, traceSource, out autType))
            {
                // the authorisation sink refused the call: pass its answer on
                responseMsg = null;
                responseStream = new MemoryStream();
                responseHeaders = new TransportHeaders()
                    .SetValue(CommonHeaders.Transaction, autType)
                    .SetValue(CommonHeaders.AuthTransactionReason, requestHeaders[CommonHeaders.AuthTransactionReason])
                    .SetValue(CommonHeaders.AdditionalInfo, requestHeaders[CommonHeaders.AdditionalInfo]);
                requestHeaders[CommonHeaders.AuthTransaction] = null;
                requestHeaders[CommonHeaders.AuthenticationId] = null;
                return ServerProcessing.Complete;
            }

            responseHeaders.SetValue(CommonHeaders.Transaction, SecureTransaction.SendingEncryptedResult);
            return result;
        }
    }
}
