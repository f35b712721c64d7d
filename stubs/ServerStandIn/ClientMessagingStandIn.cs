// Stand-in for the vendor's client messaging service (IClientMessagingService,
// /WebApi/ClientMessagingService/ClientMessagingService.svc): messaging is enabled for every user,
// and GetMessage hands out the one message a test puts up (a page under the blob server), once per
// message id the client has not seen yet; each request is recorded. No entity has a footer message.
using System;
using System.ServiceModel;
using VALSAFEN.Contracts.Pelnotia.ClientMessaging;
using VALSAFEN.Contracts.Pelnotia.Entity;

namespace VALSAFEN.Stubs.ServerStandIn
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ClientMessagingStandIn : IClientMessagingService
    {
        private readonly StandIn _host;

        public ClientMessagingStandIn(StandIn host)
        {
            _host = host;
        }

        public GetMessageResult GetMessage(GetMessageRequest request)
        {
            _host.Store.Record("GetMessage", request.UserName, request.SystemName);
            var message = _host.Message;
            if (message == null || (request.LastMessages != null && request.LastMessages.ContainsKey(message.MessageId)))
                return null;
            return message;
        }

        public IsMessagingEnabledResult IsMessagingEnabled(IsMessagingEnabledRequest request)
        {
            _host.Store.Record("IsMessagingEnabled", request.UserName, request.SystemName);
            return new IsMessagingEnabledResult { IsEnabled = true };
        }

        /// <summary>
        /// No entity here has a footer message: a signed-in user gets details without a registry key.
        /// </summary>
        public GetClientFooterDetailsResult GetClientFooterDetails(GetClientFooterDetailsRequest request)
        {
            if (_host.Store.SignIn(request.UserName, request.Password, null) == null)
                return new GetClientFooterDetailsResult { Result = GetClientFooterDetailsResultEnum.InvalidUserNameOrPassword };
            return new GetClientFooterDetailsResult { Result = GetClientFooterDetailsResultEnum.Success, ClientFooterDetails = new ClientFooterDetails() };
        }
    }
}
