/*
 * Declares the Begin/End asynchronous form of the WCF contract published as IAgent, which requires
 * a session and calls back through IAgentMonitor.
 */
namespace DorbeVex.ObraLio.Contracts
{
    using System;
    using System.ServiceModel;

    [ServiceContract(Name="IAgent", SessionMode=SessionMode.Required, CallbackContract=typeof(IAgentMonitor), Namespace="http://dorbevex.com/"), Extentions.ExceptionMarshallingBehavior]
    public interface IAgentAsync
    {
        [OperationContract(AsyncPattern=true)]
        IAsyncResult BeginInitialize(AsyncCallback callback, object state);
        /// <summary>
        /// WCF pairs this with BeginInitialize by name; pass it the IAsyncResult that call
        /// returned.
        /// </summary>
        void EndInitialize(IAsyncResult result);
    }
}
