using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace DorbeVex.ObraLio.Service
{
    /// <summary>
    /// An endpoint behaviour that runs a hook on the service thread before each call the endpoint
    /// dispatches (ObraLioHost sets the application culture with it).
    /// </summary>
    public class ServerHookBehavior : IEndpointBehavior, ICallContextInitializer
    {
        private readonly Action _hook;

        public ServerHookBehavior(Action hook)
        {
            _hook = Guard.AgainstNull(hook, nameof(hook));
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            foreach (var operation in endpointDispatcher.DispatchRuntime.Operations)
                operation.CallContextInitializers.Add(this);
        }

        public object BeforeInvoke(System.ServiceModel.InstanceContext instanceContext, System.ServiceModel.IClientChannel channel, Message message)
        {
            _hook();
            return null;
        }

        public void AfterInvoke(object correlationState)
        {
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
