using System.ServiceModel;
using System.ServiceModel.Description;

namespace VALSAFEN.Contracts.Shared
{
    public static class ChannelFactoryExt
    {
        /// <summary>
        /// Modifies the settings for maximum object items in serialized object graph.
        /// </summary>
        /// <param name="channelFactory">Channel factory, created for the service, that handles serialized objects.</param>
        public static void SetMaxObjectItemsInGraph(this ChannelFactory channelFactory, int maxObjectItemsInGraph = int.MaxValue)
        {
            foreach (OperationDescription op in channelFactory.Endpoint.Contract.Operations)
            {
                // An operation may lack the data contract behavior, so one is created and added;
                // otherwise the limit would silently not apply to that operation.
                var dataContractBehavior = op.Behaviors.Find<DataContractSerializerOperationBehavior>();
                if (dataContractBehavior == null)
                {
                    dataContractBehavior = new DataContractSerializerOperationBehavior(op);
                    op.Behaviors.Add(dataContractBehavior);
                }
                
                // Every operation of the contract gets the same limit; the default of int.MaxValue
                // effectively lifts the cap on object graph size.
                dataContractBehavior.MaxItemsInObjectGraph = maxObjectItemsInGraph;
            }
        }
    }
}
