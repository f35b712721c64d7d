using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using Operations.Logger;
using VALSAFEN.SDK.Contracts.Faults;

namespace VALSAFEN.Client.Core.SDK
{
    /// <summary>
    /// Puts an error handler of the given type on every channel of the service it marks.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ErrorBehaviorAttribute : Attribute, IServiceBehavior
    {
        public ErrorBehaviorAttribute(Type errorHandlerType)
        {
            ErrorHandlerType = errorHandlerType;
        }

        public Type ErrorHandlerType { get; }

        void IServiceBehavior.Validate(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }

        void IServiceBehavior.AddBindingParameters(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase, Collection<ServiceEndpoint> endpoints, BindingParameterCollection bindingParameters)
        {
        }

        void IServiceBehavior.ApplyDispatchBehavior(ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            var errorHandler = (IErrorHandler)Activator.CreateInstance(ErrorHandlerType);
            foreach (ChannelDispatcherBase channelDispatcherBase in serviceHostBase.ChannelDispatchers)
            {
                (channelDispatcherBase as ChannelDispatcher)?.ErrorHandlers.Add(errorHandler);
            }
        }
    }

    /// <summary>
    /// Logs what an SDK call throws; a fault the service raised goes out as it is, any other
    /// exception goes out as MethodCallFailed.
    /// </summary>
    public sealed class ErrorHandler : IErrorHandler
    {
        private static readonly ILog Log = LogManager.GetLog(typeof(ErrorHandler));

        public bool HandleError(Exception error)
        {
            Log.Error(error, "SDK call failed.");
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            if (error is FaultException)
                return;

            var reason = new FaultReason(error.GetAllMessages());
            var faultException = new FaultException<MethodCallFailed>(new MethodCallFailed { Message = reason.ToString() }, reason);
            fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
        }
    }
}
