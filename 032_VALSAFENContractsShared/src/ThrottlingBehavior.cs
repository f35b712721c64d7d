using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Dynamic;

namespace VALSAFEN.Contracts.Shared
{
    /// <summary>
    /// Client-side only: the other members do nothing, so on a service endpoint this behavior has
    /// no effect.
    /// </summary>
    public class ThrottlingBehavior : IEndpointBehavior
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            // Adds one inspector per channel factory endpoint it is applied to; applying it twice
            // would raise the event twice per request. MessageInspectors is the same list as
            // ClientMessageInspectors, whose getter Mono does not implement.
            clientRuntime.MessageInspectors.Add(new ThrottlingMessageInspector());
        }
    }
}
